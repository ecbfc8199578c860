/*
 * Base activity for payment screens that show a currency symbol, the available balance, a
 * commission and per-field error labels. OnCreate works out the currency symbol from the current
 * language and the account's IdType. The view fields, paymentSystem and errorsMapping are not
 * assigned here, so they must be set before AdjustGeneralInfo or HighlightErrors is called. Views
 * left null are skipped. paymentSystem is written into the saved-state bundle, and any returned
 * activity result closes the screen.
 */
using Android.OS;
using Android.App;
using static Android.Views.ViewGroup;
using Android.Views.InputMethods;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Content.PM;
using Core.BL;
using Core.BL.Managers;
using Core.Utils;
using System;
using System.Collections.Generic;
using Core.DL;
using Android.Text;
using Android.Content.Res;
using MonoDroid.TimesSquare;

namespace GUIAndroid.Screens
{
	public class CommonPaymentScreen : AuthorizationRequiredActivity
	{
		protected TextView tvAvailableBalance;
		protected TextView tvSumCurrency;
		protected TextView tvGeneralError, tvAmountError;
		protected TextView tvCommission;
        protected TextView tvMinimum;

        protected ImageView ivLogo;
		protected int logoRes;

		protected Button btnMakeOperation;
		protected CommonPaymentSystem paymentSystem;

		/// <summary>
		/// Keys are error names looked up in the dictionary passed to HighlightErrors, and values
		/// are the labels that display those errors.
		/// </summary>
		protected Dictionary<String, TextView> errorsMapping;

        protected String currencySymbol;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

            //Collect currency symbol
            Utils.TryGetCurrencySymbolByCode(LanguageMapper.CurrentLanguage, AuthorizationManager.accountInfo.IdType, out currencySymbol);
		}

		/// <summary>
		/// A label whose key is in errors gets that message and becomes visible, and every other
		/// mapped label is hidden. An empty dictionary therefore hides all of them. A null argument
		/// makes the call do nothing, so the labels keep their current state.
		/// </summary>
		protected void HighlightErrors(Dictionary<String, String> errors)
		{
			if (errors != null && errorsMapping != null)
			{
				foreach (var item in errorsMapping)
				{
					if (errors.ContainsKey(item.Key))
					{
						item.Value.Text = errors[item.Key];
						item.Value.Visibility = ViewStates.Visible;
					}
					else
						item.Value.Visibility = ViewStates.Gone;
				}
			}
		}

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // paymentSystem is binary-serialized under the "PaymentSystem" key, so it can be read
            // back when the activity is recreated.
            outState.PutByteArray("PaymentSystem", Core.Serializer.BinarySerializeObject(paymentSystem));
        }



        protected string ReplacePhoneChars(string phone)
        {
            // Removes mask characters, for example "(12) 34-5_6" becomes "123456".
            return phone.Replace("-", "").Replace("_", "").Replace("(", "").Replace(")", "").Replace(" ", ""); ;
        }



        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // The screen closes after any result, whatever the requestCode or resultCode.
            Finish();
        }

        /// <summary>
        /// Fills the localized commission format with the "Commission" label and
        /// paymentSystem.Commission, then parses the result as HTML to get styled text.
        /// </summary>
        protected Android.Text.ISpanned FormatComission()
        {
            return Html.FromHtml(
                string.Format(Resources.GetString(Resource.String.CPayment_CommissionFormat), Resources.GetString(Resource.String.Commission), paymentSystem.Commission)
                       );
        }

        protected void AdjustGeneralInfo()
        {
            if (tvSumCurrency != null)
                tvSumCurrency.Text = currencySymbol;

            if (tvAvailableBalance != null)
                tvAvailableBalance.Text = AuthorizationManager.accountInfo.Balance.Available + " " + currencySymbol;            

            if (tvCommission != null)
            {
                // A null Commission hides the label instead of formatting it.
                if (paymentSystem.Commission != null)
                    tvCommission.TextFormatted = FormatComission() as Java.Lang.ICharSequence;
                else
                    tvCommission.Visibility = ViewStates.Gone;
            }
        }
	}
}
