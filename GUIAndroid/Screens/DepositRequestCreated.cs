using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Core;
using Core.BL.Managers;
using Core.Utils;
using Core.DL;
using Android.Content;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// Keyboard, orientation and screen-size changes are handled without recreating the activity.
    /// </summary>
    [Activity(Label = "", ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    [IntentFilter(new[] { Android.Content.Intent.ActionView },
        Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
        DataScheme = "bcapp",
        DataHost = "payment",
        DataPath = "/success")]
    public class DepositRequestCreated : AuthorizationRequiredActivity
    {
        private TextView amountTextView;
        private Button okButton;
        private string amount;
        private string requestId;
        private string date;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.deposit_request_created);
            okButton = FindViewById<Button>(Resource.Id.ok_button);
            okButton.Click += (a, y) =>
            {
                SetResult(Result.Ok);
                Finish();
            };
            SetSlidingMenuView(Resource.Layout.deposit_request_created);
            var accessIconResId = Resource.Drawable.ic_actionbar_close;
            CreateSlidingMenu(accessIconResId);

            // An empty saved bundle is treated like no bundle, so a fresh launch falls through to
            // the intent branches.
            if (bundle != null && !Bundle.Empty.Equals(bundle))
            {
                Logging.Log("DepositRequestCreated on Oncreate from state");
                date = bundle.GetString(JsonKeys.RequestDate);
                amount = bundle.GetString(JsonKeys.Sum);
                requestId = bundle.GetString(JsonKeys.RequestId);
            }
            else if (Intent.Action == Intent.ActionView)
            {
                // A query parameter missing from the link leaves its field null.
                var uri = Intent.Data;
                amount = uri.GetQueryParameter(JsonKeys.Sum);
                date = uri.GetQueryParameter(JsonKeys.RequestDate);
                requestId = uri.GetQueryParameter(JsonKeys.RequestId);
            }
            else
            {
                // A missing sum extra becomes 0.0 and shows as "0.00"; 1234.5 shows as "1234.50",
                // with the decimal separator set by the current culture. No request id arrives
                // this way, so the localized unknown text is shown instead.
                amount = Intent.GetDoubleExtra(JsonKeys.Sum, 0.0).ToString("F2");
                date = Intent.GetStringExtra(JsonKeys.RequestDate);
                requestId = GetString(Resource.String.unknown);
            }

            string currency;
            // The symbol is looked up from the current language and the account's IdType.
            Utils.TryGetCurrencySymbolByCode(LanguageMapper.CurrentLanguage, AuthorizationManager.accountInfo.IdType,
                out currency);
            amountTextView = FindViewById<TextView>(Resource.Id.info_text);
            // The format arguments are, in order, the success text, the amount string and the
            // currency symbol.
            amountTextView.Text = string.Format(Localization.Localization.deposit_request_has_been_created, GetString(Resource.String.payment_deposit_success), amount, currency);
            var requestTag = FindViewById<TextView>(Resource.Id.requestTag);
            requestTag.Text = requestId;
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            Logging.Log("DepositRequestCreated on Onsavestate");
            // These keys match the ones read in OnCreate's saved-state branch.
            outState.PutString(JsonKeys.Sum, amount);
            outState.PutString(JsonKeys.RequestDate, date);
            outState.PutString(JsonKeys.RequestId, requestId);
                base.OnSaveInstanceState(outState);
        }
        protected override void OnResume()
        {
            base.OnResume();
            // The analytics screen name is reported each time the screen resumes.
            SetAnalyticsScreen("/MB/DepositRequestCreatedInCash");
        }
    }
}
