/*
 * Lets the user fill in and send a deposit for one payment system. OnCreate gets the system as a
 * serialized object, from the launching intent or from the saved state. OnResume asks the server
 * for the form only while builder is null, and PaymentFormBuilder lays that form out in the table.
 * The Next button follows the builder's validity through ParamChanged. A submit either opens the
 * gateway URL or starts DepositRequestCreated, and any result coming back to this screen closes
 * it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Core;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using static Core.BL.Managers.PaymentSystemsManager;

namespace GUIAndroid.Screens
{
	using i = global::i;

	/// <summary>
	/// The deposit form of the payment system chosen in DepositSystemSelect, built from the server's
	/// form by PaymentFormBuilder. A submitted deposit goes on to the payment gateway when the server
	/// names one (which comes back through the bcapp://payment deep links), else to DepositRequestCreated.
	/// </summary>
	[Activity(Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustResize)]
	public class CommonDepositForm : AuthorizationRequiredActivity
	{
		/// <summary>
		/// Stays null until a form arrives, and OnResume uses that to decide whether to fetch one.
		/// After an error it is still null, so the next resume asks again.
		/// </summary>
		private PaymentFormBuilder builder;
		private Button buttonNext;
		private CommonPaymentSystem commonPaymentSystem;

		protected override void OnCreate(Bundle bundle)
		{
			string currency;
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.CommonDepositForm);
			SetSlidingMenuView(Resource.Layout.TransactionLayout);
			CreateSlidingMenu(Resource.String.financesTitle);
			buttonNext = FindViewById<Button>(Resource.Id.buttonNext);
			FindViewById<TextView>(Resource.Id.textViewTitle).SetText(Resource.String.Deposit);
			// The currency symbol is added after commonColon to the available balance, which is
			// formatted with financesBalance.
			Core.Utils.Utils.TryGetCurrencySymbolByCode(LanguageMapper.CurrentLanguage, AuthorizationManager.accountInfo.IdType, out currency);
			currency = Core.Resources.Strings.commonColon + currency;
			FindViewById<TextView>(Resource.Id.textViewBalance).Text = AuthorizationManager.accountInfo.Balance.Available.ToString(Core.Resources.Strings.financesBalance) + currency;
			FindViewById<TextView>(Resource.Id.textViewUserId).Text = AuthorizationManager.accountInfo.Id.ToString();

			// DepositSystemSelect passes the chosen system under this key; a restored screen reads
			// it back from its own saved state under the same key.
			if (bundle == null)
			{
				commonPaymentSystem = Serializer.BinaryDeserializeObject<CommonPaymentSystem>(Intent.GetByteArrayExtra(i.a(7432)));
			}
			else
			{
				commonPaymentSystem = Serializer.BinaryDeserializeObject<CommonPaymentSystem>(bundle.GetByteArray(i.a(7432)));
			}
			FindViewById<TextView>(Resource.Id.textViewWithdrawalMethod).Text = commonPaymentSystem.Name;
			buttonNext.Click += buttonNext_Click;
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);
			// Any returning activity closes this form, whatever its request or result code. The
			// only one this screen starts for a result is DepositRequestCreated, with request code
			// 0.
			Finish();
		}

		protected async Task<bool> CreateForm()
		{
			ShowLoading();
			CancellationTokenSource cts = new CancellationTokenSource();
			ctsList.Add(cts);
			FindViewById<TextView>(Resource.Id.textViewCommonError).Visibility = ViewStates.Gone;
			AdjustRefreshMenuItem();
			CommonGetFormCompletedEventArgs args = await GetPaymentFormTaskAsync(cts.Token, LanguageMapper.CurrentLanguage, commonPaymentSystem, OperationTypeEnum.Deposit);
			// The source is removed from ctsList after the call, whether or not it was cancelled.
			ctsList.Remove(cts);
			AdjustRefreshMenuItem();
			HideLoading();
			HideGeneralError();
			// Next starts disabled and is enabled only when builder_ParamChanged finds the form
			// valid.
			buttonNext.Enabled = false;
			// There are three outcomes: a call error opens the error details, a form builds the
			// table, and no form shows financesNoPaymentForm in the general error view.
			if (args.Error != null)
			{
				ShowErrorDetails(Resource.String.commonServerTimeOutDetails, args.Error);
			}
			else if (args.PaymentForm != null)
			{
				string currency;
				Core.Utils.Utils.TryGetCurrencySymbolByCode(LanguageMapper.CurrentLanguage, AuthorizationManager.accountInfo.IdType, out currency);
				builder = new PaymentFormBuilder(commonPaymentSystem, currency, args.PaymentForm, OperationTypeEnum.Deposit, this, FindViewById<TableLayout>(Resource.Id.tableLayoutForm));
				builder.ParamChanged += builder_ParamChanged;
				builder.CreateForm(null);
			}
			else
			{
				ShowGeneralError(Resource.String.financesNoPaymentForm);
			}
			return true;
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			// This key must match the one OnCreate reads on a restored screen.
			outState.PutByteArray(i.a(7432), Serializer.BinarySerializeObject(commonPaymentSystem));
		}

		protected override async void OnResume()
		{
			base.OnResume();
			SetAnalyticsScreen("CommonDepositForm");
			// Returning from the gateway or from DepositRequestCreated does not rebuild a form
			// that is already filled in.
			if (builder == null)
			{
				await CreateForm();
			}
		}

		private void builder_ParamChanged(object sender, string e)
		{
			buttonNext.Enabled = builder.IsValid;
		}

		private async void buttonNext_Click(object sender, EventArgs e)
		{
			ProgressDialog progress;
			// Disabled so that one tap sends one submit. The finally block enables it again
			// whatever the outcome.
			buttonNext.Enabled = false;
			try
			{
				progress = ProgressDialog.Show(this, GetString(Resource.String.creatingDeposit), GetString(Resource.String.commonLoading), true);
				// CancellationToken.None means that leaving the screen does not stop the submit.
				CommonMakeOperationEventArgs args = await builder.SubmitForm(CancellationToken.None);
				progress.Dismiss();
				if (args.Error == null)
				{
					// The gateway URL is opened with ActionView, and this screen stays in place.
					if (args.Succeeded && !string.IsNullOrEmpty(args.GatewayUrl))
					{
						StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(args.GatewayUrl)));
					}
					else if (args.Succeeded)
					{
						Intent intentCreated = new Intent(this, typeof(DepositRequestCreated));
						// The amount is sent as a double, and the request time is the device's
						// local time as a string.
						intentCreated.PutExtra(JsonKeys.Sum, (double)builder.GetAmount());
						intentCreated.PutExtra(JsonKeys.RequestDate, DateTime.Now.ToString());
						// Started for a result so that OnActivityResult closes this form once that
						// screen returns.
						StartActivityForResult(intentCreated, 0);
					}
					else
					{
						// A submit that did not succeed but has no error only hides the general
						// error and leaves the form as it is.
						HideGeneralError();
					}
				}
				else
				{
					ShowErrorDetails(Resource.String.commonServerTimeOutDetails, args.Error);
				}
			}
			finally
			{
				buttonNext.Enabled = true;
			}
		}

		protected void ShowGeneralError(int errorId)
		{
			string error = GetString(errorId);
			// A string resource that resolves to empty shows nothing.
			if (!string.IsNullOrEmpty(error))
			{
				TextView tvwError = FindViewById<TextView>(Resource.Id.textViewCommonError);
				if (tvwError != null)
				{
					tvwError.Text = error;
					tvwError.Visibility = ViewStates.Visible;
				}
			}
		}

		protected void HideGeneralError()
		{
			TextView tvwError = FindViewById<TextView>(Resource.Id.textViewCommonError);
			if (tvwError != null)
			{
				tvwError.Visibility = ViewStates.Gone;
			}
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.menu_action_refresh:
					// The refresh item rebuilds the form even when builder already holds one.
					RunOnUiThread(async () =>
					{
						await CreateForm();
					});
					return true;
			}
			return base.OnOptionsItemSelected(item);
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.deposit_form_menu, menu);
			refreshMenuItem = menu.FindItem(Resource.Id.menu_action_refresh);
			AdjustRefreshMenuItem();
			return base.OnCreateOptionsMenu(menu);
		}

		protected override void OnDrawerOpened(object sender, ActionBarDrawerEventArgs e)
		{
			base.OnDrawerOpened(sender, e);
			refreshMenuItem.SetVisible(false);
		}

		protected override void OnDrawerClosed(object sender, ActionBarDrawerEventArgs e)
		{
			base.OnDrawerClosed(sender, e);
			refreshMenuItem.SetVisible(true);
		}
	}
}
