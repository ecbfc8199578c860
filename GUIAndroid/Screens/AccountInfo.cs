/*
 * Shows the signed-in user's account details and balances, and lets the user create or reset a
 * paypass. On resume it paints the cached AuthorizationManager.accountInfo at once. BuildCore then
 * fetches a fresh copy and repaints through RepaintAccountInfo, which ends by calling
 * AdjustPaypassControls so button and warning visibility follow the current Paypass.Status. The
 * paypass actions each show a progress dialog, await the AuthorizationManager call, show its
 * message or error details, and re-evaluate the controls. Pull-to-refresh, the toolbar refresh
 * item and the reset confirmation all reload through BuildCore.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Core.BL;
using Core.BL.Managers;
using Core.Utils;
using Core.DL;
using Android.Support.V7.App;
using Android.Support.V4.Widget;
using XamDroid.ExpandableRecyclerView;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using System.Collections.Generic;
using Android.Provider;
using Android.Graphics;
using static Android.Text.Html;
using Android.Support.V4.Content;
using System.Threading;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// The listed configuration changes are handled without recreating the activity, so OnCreate
    /// does not run again on rotation, resize or locale change, and the views found there stay in
    /// use.
    /// </summary>
    [Activity(Label = "", ConfigurationChanges = ConfigChanges.Locale | ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class AccountInfo : AuthorizationRequiredActivity
    {
        /// <summary>
        /// These views are looked up once in OnCreate and then read and changed by
        /// AdjustPaypassControls and AdjustPaypassWarningIcon, so OnCreate must run before either
        /// of them.
        /// </summary>
        Button depositButton;
        Button paypassButton;
        Button resetPaypassButton;
        LinearLayout paypassWarningLayout;
        TextView paypassWarningHeader;
        TextView paypassWarningMessage;

        /// <summary>
        /// Paints the cached account info first so the screen is filled before the network reply
        /// arrives, then awaits BuildCore for fresh data. When the user is not authorized, nothing
        /// runs past the menu highlight. Nothing awaits this async void method, and BuildCore
        /// catches its own exceptions.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            SetAnalyticsScreen(i.a(5019));
            HighlightItem(MenuItemId.AccountInfo);
            if (AuthorizationManager.IsAuthorized)
            {
                RepaintAccountInfo(AuthorizationManager.accountInfo);
                await BuildCore();
            }
        }
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetSupportProgressBarVisibility(false);

            SetContentView(Resource.Layout.AccountInfo);
            SetSlidingMenuView(Resource.Layout.SlidingMenu);
            CreateSlidingMenu(Resource.String.AccountInfoMenu);

            depositButton = FindViewById<Button>(Resource.Id.btnDeposit);
            paypassButton = FindViewById<Button>(Resource.Id.paypassButton);
            resetPaypassButton = FindViewById<Button>(Resource.Id.resetPaypassButton);
            paypassWarningLayout = FindViewById<LinearLayout>(Resource.Id.paypassWarningLayout);
            paypassWarningHeader = paypassWarningLayout.FindViewById<TextView>(Resource.Id.paypassWarningHeader);
            paypassWarningMessage = paypassWarningLayout.FindViewById<TextView>(Resource.Id.paypassWarningMessage);

            // An IdType of -1 hides the deposit button and leaves all three buttons without click
            // handlers. AdjustPaypassControls hides the two paypass buttons in the same case, so
            // none of them can be pressed.
            if (AuthorizationManager.accountInfo.IdType == -1)
                depositButton.Visibility = ViewStates.Gone;
            else
            {
                depositButton.Click += (a, y) => { StartActivity(typeof(DepositSystemSelect)); OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left); };
                // AdjustPaypassWarningIcon runs only after CreatePaypass has completed, including
                // its request and dialog.
                paypassButton.Click += async (a, y) => { await CreatePaypass(); AdjustPaypassWarningIcon(); };
                resetPaypassButton.Click += (a, y) => { ShowResetPaypassDialog(); AdjustPaypassWarningIcon(); };
            }

            AdjustPaypassControls();
        }


        /// <summary>
        /// Maps Paypass.Status to visibility. CreateNeeded shows only the reset button,
        /// PasswordNotSet shows only the create button, ResetPending shows only the warning, and
        /// ResetCompleted shows both the create button and the warning. Any other status hides all
        /// three. Example: a ResetCompleted account sees the create button plus the warning with
        /// the paypassReset header.
        /// </summary>
        protected void AdjustPaypassControls()
        {
            if (AuthorizationManager.accountInfo.IdType == -1)
            {
                resetPaypassButton.Visibility = ViewStates.Gone;
                paypassButton.Visibility = ViewStates.Gone;
                paypassWarningLayout.Visibility = ViewStates.Gone;
                return;
            }
            resetPaypassButton.Visibility = AuthorizationManager.accountInfo.Paypass.Status == AuthorizationManager.PaypassStatus.CreateNeeded ? ViewStates.Visible : ViewStates.Gone;
            paypassButton.Visibility = AuthorizationManager.accountInfo.Paypass.Status == AuthorizationManager.PaypassStatus.PasswordNotSet || AuthorizationManager.accountInfo.Paypass.Status == AuthorizationManager.PaypassStatus.ResetCompleted ? ViewStates.Visible : ViewStates.Gone;
            paypassWarningLayout.Visibility = AuthorizationManager.accountInfo.Paypass.Status == AuthorizationManager.PaypassStatus.ResetPending || AuthorizationManager.accountInfo.Paypass.Status == AuthorizationManager.PaypassStatus.ResetCompleted ? ViewStates.Visible : ViewStates.Gone;
            AdjustPaypassWarningIcon();
        }
        /// <summary>
        /// Fills the warning texts only when the layout is visible, so AdjustPaypassControls must
        /// set visibility first. The header is a resource string chosen by status, and the body is
        /// Paypass.Message.
        /// </summary>
        void AdjustPaypassWarningIcon()
        {
            if (paypassWarningLayout.Visibility == ViewStates.Visible)
            {
                if (AuthorizationManager.accountInfo.Paypass.Status == AuthorizationManager.PaypassStatus.ResetPending)
                {
                    paypassWarningHeader.Text = GetString(Resource.String.paypassHasBeenReset);
                    paypassWarningMessage.Text = AuthorizationManager.accountInfo.Paypass.Message;
                }
                else if (AuthorizationManager.accountInfo.Paypass.Status == AuthorizationManager.PaypassStatus.ResetCompleted)
                {
                    paypassWarningHeader.Text = GetString(Resource.String.paypassReset);
                    paypassWarningMessage.Text = AuthorizationManager.accountInfo.Paypass.Message;
                }
            }
        }

        /// <summary>
        /// Fetches account info for the current language and repaints on success. After a
        /// successful load the refresh item stays locked for three seconds before the finally block
        /// unlocks it. After an error it is unlocked at once. Any exception is logged through
        /// LogAnalyticsException and is not rethrown.
        /// </summary>
        protected async Task BuildCore()
        {
            try
            {
                // When ClearAsyncOperations returns true, no request is started.
                if (ClearAsyncOperations())
                    return;

                // The token source is kept in ctsList while the request runs. It is removed after
                // the reply only if it was not cancelled.
                CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
                ctsList.Add(cancellationTokenSource);
                CancellationToken cancellationToken = cancellationTokenSource.Token;
                AdjustRefreshMenuItem();

                AuthorizationManager.GetAccountInfoCompletedEventArgs args = null;
                try
                {
                    args = await AuthorizationManager.GetAccountInfoTaskAsync(cancellationToken, LanguageMapper.CurrentLanguage, false);

                    if (!cancellationToken.IsCancellationRequested) ctsList.Remove(cancellationTokenSource);
                    // If the activity is no longer visible, the reply is dropped, but the finally
                    // block still unlocks the refresh item.
                    if (!isVisible)
                        return;

                    AdjustRefreshMenuItem();

                    // A reply that leaves the session unauthorized sends the user to
                    // AuthorizationScreen instead of painting anything.
                    if (!AuthorizationManager.IsAuthorized)
                    {
                        StartActivity(typeof(AuthorizationScreen));
                        OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
                        return;
                    }

                    // On error the previously painted values stay on screen and error details are
                    // shown. Only a successful reply repaints.
                    if (args.Error != null)
                        ShowErrorDetails(GetString(Resource.String.errorData), args.Error);
                    else
                    {
                        HideErrorDetails();
                        RepaintAccountInfo(args.Reply);
                    }
                    refresher.Refreshing = false;

                    if (args.Error == null)
                    {
                        LockRefreshItem(true);
                        // Holds the lock on the refresh item for 3000 ms after a successful load.
                        await System.Threading.Tasks.Task.Delay(3000);
                    }
                }
                finally
                {
                    LockRefreshItem(false);
                }
            }
            catch (Exception x)
            {
                LogAnalyticsException(x);
            }
        }

        /// <summary>
        /// Formats every balance with the same format string and appends a space plus the currency
        /// symbol. The symbol is looked up from AuthorizationManager.accountInfo.IdType, not from
        /// the accountInfo argument. AdjustPaypassControls at the end also reads the cached
        /// AuthorizationManager.accountInfo.
        /// </summary>
        public void RepaintAccountInfo(Core.BL.AccountInfo accountInfo)
        {
            string CurrencySymbol;
            bool TrySymbol = Utils.TryGetCurrencySymbolByCode(LanguageMapper.CurrentLanguage, AuthorizationManager.accountInfo.IdType, out CurrencySymbol);
            CurrencySymbol = " " + CurrencySymbol;
            FindViewById<TextView>(Resource.Id.accountinfoL).Text = accountInfo.Login;
            FindViewById<TextView>(Resource.Id.accountinfoId).Text = accountInfo.Id.ToString();
            FindViewById<TextView>(Resource.Id.accountinfoTotal).Text = accountInfo.Balance.Total.ToString(i.a(4309)) + CurrencySymbol;
            FindViewById<TextView>(Resource.Id.accountinfoCurrentBets).Text = accountInfo.Balance.CurrentBets.ToString(i.a(4309)) + CurrencySymbol;
            FindViewById<TextView>(Resource.Id.accountinfoAvailable).Text = accountInfo.Balance.Available.ToString(i.a(4309)) + CurrencySymbol;
            FindViewById<TextView>(Resource.Id.accountinfoBonus).Text = accountInfo.Balance.Bonus.ToString(i.a(4309)) + CurrencySymbol;
            FindViewById<TextView>(Resource.Id.accountinfoRequested).Text = accountInfo.Balance.Requested.ToString(i.a(4309)) + CurrencySymbol;
            AdjustPaypassControls();
        }
        /// <summary>
        /// Shows an indeterminate progress dialog while requesting a paypass with no cancellation.
        /// On success the returned message appears in a dialog that can only be closed with its OK
        /// button. On failure error details are shown. Either way AdjustPaypassControls then
        /// re-reads Paypass.Status.
        /// </summary>
        protected async Task CreatePaypass()
        {

            ProgressDialog loadingDialog = ProgressDialog.Show(this, GetString(Resource.String.paypassCreateOnGoing), GetString(Resource.String.loading), true);
            AuthorizationManager.GetPaypassCompletedEventArgs args = await AuthorizationManager.GetPaypassTaskAsync(CancellationToken.None);
            loadingDialog.Dismiss();
            if (args.Error == null)
            {
                using (AlertDialog.Builder builder = new AlertDialog.Builder(this))
                {
                    AlertDialog dialog = builder
                        .SetIcon(Android.Resource.Drawable.IcDialogInfo)
                        .SetTitle(Resource.String.error)
                        .SetMessage(args.Message)
                        .SetPositiveButton(GetString(Resource.String.okButton), delegate { }).Create();
                    dialog.SetCancelable(false);
                    dialog.Show();
                }
            }
            else
            {
                ShowErrorDetails(Resource.String.paypassCreate, args.Error);
            }
            AdjustPaypassControls();
        }
        /// <summary>
        /// Asks for confirmation first. Only OK runs ResetPaypass and then BuildCore, which reloads
        /// account info and, through RepaintAccountInfo, updates the paypass controls. Cancel just
        /// closes the dialog.
        /// </summary>
        protected void ShowResetPaypassDialog()
        {
            using (AlertDialog.Builder builder = new AlertDialog.Builder(this))
            {
                builder.SetIcon(Android.Resource.Drawable.IcDialogAlert);
                builder.SetTitle(Resource.String.error);
                builder.SetMessage(Resource.String.resetPaypassConfirmation);
                builder.SetPositiveButton(GetString(Resource.String.okButton), async delegate
                {
                    await ResetPaypass();
                    await BuildCore();
                });
                builder.SetNegativeButton(GetString(Resource.String.cancel), delegate { /* Nothing to do */ });
                builder.Create().Show();
            }
        }
        /// <summary>
        /// Follows the same flow as CreatePaypass but for the reset request: a progress dialog,
        /// then the returned message or error details, then AdjustPaypassControls.
        /// </summary>
        protected async Task ResetPaypass()
        {
            var loadingDialog = ProgressDialog.Show(this, GetString(Resource.String.paypassHasBeenReset), GetString(Resource.String.loading), true);
            AuthorizationManager.ResetPaypassCompletedEventArgs args = await AuthorizationManager.ResetPaypassTaskAsync(CancellationToken.None);
            loadingDialog.Dismiss();
            if (args.Error == null)
            {
                using (AlertDialog.Builder builder = new AlertDialog.Builder(this))
                {
                    AlertDialog dialog = builder
                        .SetIcon(Android.Resource.Drawable.IcDialogInfo)
                        .SetTitle(Resource.String.error)
                        .SetMessage(args.Message)
                        .SetPositiveButton(GetString(Resource.String.okButton), delegate { }).Create();
                    dialog.SetCancelable(false);
                    dialog.Show();
                }
            }
            else
            {
                ShowErrorDetails(Resource.String.resetPaypass, args.Error);
            }
            AdjustPaypassControls();
        }

        /// <summary>
        /// Pull-to-refresh reloads only when refresher.Clickable is false. The refresh spinner is
        /// switched off afterwards whether or not a reload ran.
        /// </summary>
        protected override async void HandleRefresh(object sender, EventArgs e)
        {
            if (!refresher.Clickable)
                await BuildCore();
            refresher.Refreshing = false;
        }
        protected override void OnStop()
        {
            base.OnStop();
        }


        /// <summary>
        /// Stores the refresh item in refreshMenuItem, which AdjustRefreshMenuItem and the drawer
        /// handlers use.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.refresh_menu, menu);
            refreshMenuItem = menu.FindItem(Resource.Id.menu_refresh);
            AdjustRefreshMenuItem();
            
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menu_refresh:
                    // BuildCore is started on the UI thread and not awaited here. Returning true
                    // marks the selection as handled.
                    RunOnUiThread(async () => await BuildCore());
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Hides the refresh item while the sliding menu is open. OnDrawerClosed shows it again
        /// when the menu closes.
        /// </summary>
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
