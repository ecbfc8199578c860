/*
 * An Android screen where a signed-in user requests a withdrawal through one payment system.
 * OnCreate shows the available balance and account id and restores the payment system, either from
 * the launching intent or from saved state. OnResume then loads the server-defined form until one
 * has been built. A PaymentFormBuilder fills the table layout from that form, and its ParamChanged
 * events enable the Next button. Submitting opens a confirmation screen for result, and this
 * screen finishes on any result it returns.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Icu.Text;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using Core;
using Core.BL;
using static Core.BL.CommonForm;
using Core.BL.Managers;
using Core.Utils;
using Core.DL;
using Core.Utils;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using static Core.Utils.Utils;
using static Core.BL.Managers.PaymentSystemsManager;

namespace GUIAndroid.Screens
{
    using i = Core.Resources.Strings;
    [Activity(Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class CommonWithdrawForm : AuthorizationRequiredActivity
    {
        /// <summary>
        /// Null until a form has arrived, and OnResume uses that to decide whether to load. Each
        /// successful load or refresh replaces it with a new builder subscribed to ParamChanged.
        /// </summary>
        private PaymentFormBuilder builder;
        private Button buttonNext;
        private CommonPaymentSystem commonPaymentSystem;
        protected override void OnCreate(Bundle bundle)
        {
            string currency;
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.CommonWithdrawForm);
            SetSlidingMenuView(Resource.Layout.TransactionLayout);
            CreateSlidingMenu(Resource.String.financesTitle);
            buttonNext = FindViewById<Button>(Resource.Id.buttonNext);
            FindViewById<TextView>(Resource.Id.textViewTitle).SetText(Resource.String.financesWithdrawTitle);
            TryGetCurrencySymbolByCode(LanguageMapper.CurrentLanguage, AuthorizationManager.accountInfo.IdType, out currency);
            // The colon goes before the symbol, so the balance line reads as the formatted amount,
            // then the colon, then the currency symbol.
            currency = i.commonColon + currency;
            FindViewById<TextView>(Resource.Id.textViewBalance).Text = AuthorizationManager.accountInfo.Balance.Available.ToString(i.financesBalance) + currency;
            FindViewById<TextView>(Resource.Id.textViewUserId).Text = AuthorizationManager.accountInfo.Id.ToString();

            // A null bundle means a first launch, so the payment system comes from the intent
            // extra. After recreation it comes from the bytes that OnSaveInstanceState wrote under
            // the same key.
            if (bundle == null)
            {
                commonPaymentSystem = this.Intent.GetByteArrayExtra(i.paramCommonPaymentSystem).BinaryDeserializeObject<CommonPaymentSystem>();
            }
            else
            {
                commonPaymentSystem = bundle.GetByteArray(i.paramCommonPaymentSystem).BinaryDeserializeObject<CommonPaymentSystem>();
            }
            FindViewById<TextView>(Resource.Id.textViewWithdrawalMethod).Text = commonPaymentSystem.Name;
            buttonNext.Click += buttonNext_Click;
        }
        /// <summary>
        /// Every request code and result code closes this screen, so returning from the
        /// confirmation screen also leaves the form.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            Finish();
        }
        /// <summary>
        /// The request's token stays in ctsList only while the call is pending, and
        /// AdjustRefreshMenuItem runs after adding it and after removing it. The method returns
        /// true on every path, including errors.
        /// </summary>
        protected async Task<bool> CreateForm()
        {
            ShowLoading();
            CancellationTokenSource cts = new CancellationTokenSource();
            ctsList.Add(cts);
            FindViewById<TextView>(Resource.Id.textViewCommonError).Visibility = ViewStates.Gone;
            AdjustRefreshMenuItem();
            CommonGetFormCompletedEventArgs args = await GetPaymentFormTaskAsync(cts.Token, LanguageMapper.CurrentLanguage, commonPaymentSystem, OperationTypeEnum.Withdraw);
            ctsList.Remove(cts);
            AdjustRefreshMenuItem();
            HideLoading();
            HideGeneralError();
            // Next stays disabled after a load until the new builder reports valid fields, and it
            // stays disabled when the load failed.
            buttonNext.Enabled = false;
            if (args.Error != null)
            {
                ShowErrorDetails(Resource.String.commonServerTimeOutDetails, args.Error);
            }
            else if (args.PaymentForm != null)
            {
                string currency;
                TryGetCurrencySymbolByCode(LanguageMapper.CurrentLanguage, AuthorizationManager.accountInfo.IdType, out currency);
                // Unlike the header, the builder gets the bare currency symbol without the colon
                // prefix.
                builder = new PaymentFormBuilder(commonPaymentSystem, currency, args.PaymentForm, OperationTypeEnum.Withdraw, this, FindViewById<TableLayout>(Resource.Id.tableLayoutForm));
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
            // Saved here so that OnCreate can rebuild the payment system from the bundle after
            // recreation.
            outState.PutByteArray(i.paramCommonPaymentSystem, commonPaymentSystem.BinarySerializeObject());
        }
        protected override async void OnResume()
        {
            base.OnResume();
            // The builder is still null after a failed load or a missing form, so each resume
            // retries until a form is built.
            if (builder == null)
            {
                await CreateForm();
            }
        }
        private void builder_ParamChanged(object sender, string e)
        {
            // The button follows the builder's validity after every field change.
            buttonNext.Enabled = builder.IsValid;
        }
        /// <summary>
        /// The button is disabled while the request runs. The finally block then re-enables it
        /// whatever IsValid says, including when an exception escapes.
        /// </summary>
        private async void buttonNext_Click(object sender, EventArgs e)
        {
            ProgressDialog progress;
            buttonNext.Enabled = false;
            try
            {
                progress = ProgressDialog.Show(this, GetString(Resource.String.financesWithdrawalRequest), GetString(Resource.String.commonLoading), true);
                // This call uses CancellationToken.None and is not added to ctsList, unlike the
                // form load.
                var apiTask = builder.SubmitForm(CancellationToken.None);
                CommonMakeOperationEventArgs args = await apiTask;
                progress.Dismiss();
                if (args.Error == null)
                {
                    // On success the amount and payment system name go to the confirmation screen.
                    // A failure that carries the withdrawal ops limit key shows that server
                    // message, and any other non-error failure only clears the banner.
                    if (args.Succeeded)
                    {
                        Intent intentCreated = new Intent(this, typeof(WithdrawRequestCreated));
                        intentCreated.PutExtra(Constants.WITHDRAW_AMOUNT, builder.GetAmount());
                        intentCreated.PutExtra(i.paramCommonPaymentSystemName, commonPaymentSystem.Name);
                        StartActivityForResult(intentCreated, 0);
                    }
                    else if (args.ErrorMessages.ContainsKey(i.paramWithdrawOpsLimit))
                    {
                        ShowGeneralError(args.ErrorMessages[i.paramWithdrawOpsLimit]);
                    }
                    else
                    {
                        HideGeneralError();
                    }
                }
                else if (args.Error.ErrorType == CallError.ErrorTypes.BL && args.Error.Code == 3)
                {
                    // A BL error with code 3 means too many operations. The details include the
                    // time from now until WithdrawalOpsLimit, formatted with the hours label; a
                    // limit two hours ahead renders as a two-hour span.
                    ShowErrorDetails(Resource.String.commonTooManyOps, GetString(Resource.String.commonTooManyOpsDetails) + i.commonColon + string.Format(GetString(Resource.String.commonTooManyOpsDetails1), (WithdrawalOpsLimit - System.DateTime.Now).TimeSpanToString(GetString(Resource.String.commonHours))));
                }
                else
                {
                    // Any other call error falls back to the generic server details view with the
                    // error attached.
                    ShowErrorDetails(Resource.String.commonServerTimeOutDetails, args.Error);
                }
                progress = null;
            }
            finally
            {
                buttonNext.Enabled = true;
            }
        }
        protected void ShowGeneralError(int errorId)
        {
            string error = GetString(errorId);
            // An empty resource string is skipped, so an empty banner is never shown.
            if (!string.IsNullOrEmpty(error))
            {
                ShowGeneralError(error);
            }
        }
        protected void ShowGeneralError(string error)
        {
            TextView tvwError = FindViewById<TextView>(Resource.Id.textViewCommonError);
            // The null check lets this work when the current layout lacks the error view.
            if (tvwError != null)
            {
                tvwError.Text = error;
                tvwError.Visibility = ViewStates.Visible;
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
                    // The handler returns true at once, before the reload finishes.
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
            // Kept so the drawer handlers can hide and show the item. Those handlers assume this
            // method has already run.
            refreshMenuItem = menu.FindItem(Resource.Id.menu_action_refresh);
            AdjustRefreshMenuItem();
            return base.OnCreateOptionsMenu(menu);
        }
        protected override void OnStop()
        {
            Logging.Log(i.commonScreenClose);
            base.OnStop();
        }
        protected override void OnDrawerOpened(object sender, ActionBarDrawerEventArgs e)
        {
            base.OnDrawerOpened(sender, e);
            // The refresh action is hidden while the sliding drawer is open and restored when it
            // closes.
            refreshMenuItem.SetVisible(false);
        }
        protected override void OnDrawerClosed(object sender, ActionBarDrawerEventArgs e)
        {
            base.OnDrawerClosed(sender, e);
            refreshMenuItem.SetVisible(true);
        }
    }
}
