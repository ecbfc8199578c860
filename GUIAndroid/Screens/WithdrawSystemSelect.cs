/*
 * Shows the signed-in account's id and available balance and lists the withdrawal payment systems
 * that PaymentSystemsManager returns for the current language. OnCreate binds the list to an empty
 * dictionary. OnResume (when authorized), the refresh menu item and pull-to-refresh all run
 * RefreshData, which registers a cancellation source in ctsList, fetches the systems and hands
 * them to ShowSystems to rebind the adapter. Tapping a system serializes it into an intent for
 * CommonWithdrawForm, and the start button opens CommonWebScreen with payment-system information.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using static Core.Logging;
using Core.Utils;
using Core.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using static Core.BL.Managers.PaymentSystemsManager;
using Serializer = Core.Serializer;

namespace GUIAndroid.Screens {
    /// <summary>
    /// The listed configuration changes are handled by the running activity instead of recreating
    /// it, so the fetched list survives rotation without a new fetch.
    /// </summary>
    [Activity(Label = "",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
    public class WithdrawSystemSelect : AuthorizationRequiredActivity {

        TextView tvBalance;
        PaymentSystemsAdapter paymentSystemsAdapter;
        /// <summary>
        /// Replaced by the fetched dictionary in ShowSystems and passed to the adapter through
        /// SetData, so the adapter's initial dictionary is not kept up to date.
        /// </summary>
        Dictionary<string, CommonPaymentSystem> systems;
        RecyclerView systemsListView;
        RecyclerView.LayoutManager layoutManager;

        protected override void OnCreate(Bundle bundle) {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.WithdrawSystemSelectLayout);
            SetSlidingMenuView(Resource.Layout.WithdrawSystemSelectLayoutAuthorized);
            CreateSlidingMenu(Resource.String.Withdraw);

            FindViewById<TextView>(Resource.Id.tv_player_id_value).Text = AuthorizationManager.accountInfo.Id.ToString();
            tvBalance = FindViewById<TextView>(Resource.Id.tv_balance_value);
            // The symbol is looked up from the current language and the account's IdType, then
            // appended after the balance formatted with two decimals, e.g. 1234.5 becomes
            // "1,234.50" followed by the symbol under an English culture.
            Core.Utils.Utils.TryGetCurrencySymbolByCode(LanguageMapper.CurrentLanguage, AuthorizationManager.accountInfo.IdType, out string formatInfo);
            formatInfo = "" + formatInfo;
            tvBalance.Text = AuthorizationManager.accountInfo.Balance.Available.ToString("N2")+ formatInfo;

            systems = new Dictionary<string, CommonPaymentSystem>();
            paymentSystemsAdapter = new PaymentSystemsAdapter(systems);
            systemsListView = FindViewById<RecyclerView>(Resource.Id.PaymentSystems);
            layoutManager = new LinearLayoutManager(this);
            systemsListView.SetLayoutManager(layoutManager);
            systemsListView.SetAdapter(paymentSystemsAdapter);
            // Item taps arrive with the tapped CommonPaymentSystem as the event argument.
            paymentSystemsAdapter.ItemClick += OnClickPaymentSystem;
            FindViewById<Button>(Resource.Id.btStart).Click += onStart;
        }

        protected async override void HandleRefresh(object sender, EventArgs e) {
            // While the refresher is clickable, a pull only stops the spinner and no fetch is
            // started.
            if (refresher.Clickable) {
                refresher.Refreshing = false;
                return;
            }
            await RefreshData();
            refresher.Refreshing = false;
        }

        async Task RefreshData() {
            try {
                ClearAsyncOperations();
                // Each fetch gets its own source kept in the shared ctsList, so other code working
                // on that list can cancel a fetch still in flight.
                var ctsRefresh = new System.Threading.CancellationTokenSource();
                ctsList.Add(ctsRefresh);
                var token = ctsRefresh.Token;
                AdjustRefreshMenuItem();
                try
                {
                    ShowLoading();

                    var result = await PaymentSystemsManager.GetAvailableWithdrawSystemsTaskAsync(token, LanguageMapper.CurrentLanguage);
                    HideLoading();
                    // The source leaves the list only when the fetch finished uncancelled.
                    if (!ctsRefresh.IsCancellationRequested)
                        ctsList.Remove(ctsRefresh);
                    AdjustRefreshMenuItem();
                    // Results are dropped if the screen is no longer visible or the fetch was
                    // cancelled, so a stale reply never overwrites the list.
                    if (!isVisible || ctsRefresh.IsCancellationRequested)
                        return;
                    if (!token.IsCancellationRequested) {
                        ShowSystems(result.Reply, result.Error);
                        if (!string.IsNullOrWhiteSpace(result.Message))
                            ShowErrorDetails(result.Message, "");
                    }
                    refresher.Refreshing = false;
                    // After a finished fetch the refresh item stays locked for 3000 ms, and the
                    // finally block unlocks it even when the fetch or display throws.
                    LockRefreshItem(true);
                    await Task.Delay(3000);
                } finally {
                    LockRefreshItem(false);
                }
            } catch (Exception ex) {
                // Any failure, including one from the awaited fetch, is logged to analytics and
                // not rethrown, since callers are async void.
                LogAnalyticsException(ex);
            }
        }

        #region Menu and Drawer
        public override bool OnCreateOptionsMenu(IMenu menu) {
            MenuInflater.Inflate(Resource.Menu.WithdrawSystemSelect, menu);
            // Stored for the drawer handlers below, which toggle its visibility.
            refreshMenuItem = menu.FindItem(Resource.Id.miRefresh);
            AdjustRefreshMenuItem();
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item) {
            switch (item.ItemId) {
                case (Resource.Id.miRefresh):
                    // Refresh starts RefreshData on the UI thread because it touches views.
                    RunOnUiThread(Refresh);
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        async void Refresh() {
            await RefreshData();
        }
        #endregion

        protected async override void OnResume() {
            base.OnResume();
            SetAnalyticsScreen(GoogleAnalyticsScreenNames.WithdrawProviders);
            HighlightItem(MenuItemId.AccountOperations);
            // Without authorization no fetch runs and the list keeps its current contents.
            if (!AuthorizationManager.IsAuthorized)
                return;
            await RefreshData();
        }

        void ShowSystems(Dictionary<string, CommonPaymentSystem> reply, CallError error) {
            if (error == null) {
                // On success the reply becomes the list; an empty reply shows the no-system hint.
                systems = reply;
                HideHint();
                if (systems.Count < 1) { //There is no available WS for this customer.
                    ShowHint(Resource.String.no_system_available);
                }
            } else
                ShowErrorDetails(Resource.String.General_Failure, error);
            // On error the previous systems are rebound unchanged, so the list keeps showing the
            // last good data.
            paymentSystemsAdapter.SetData(systems);
            paymentSystemsAdapter.NotifyDataSetChanged();
        }

        #region Events
        protected override void OnPause() {
            Log("DepositSystemSelect OnPause");  
            base.OnPause();
        }


        protected override void OnDrawerOpened(object sender, ActionBarDrawerEventArgs e) {
            base.OnDrawerOpened(sender, e);
            // The refresh action is hidden while the drawer is open and shown again on close.
            refreshMenuItem.SetVisible(false);
        }


        protected override void OnDrawerClosed(object sender, ActionBarDrawerEventArgs e) {
            base.OnDrawerClosed(sender, e);
            refreshMenuItem.SetVisible(true);
        }


        void OnClickPaymentSystem(object sender, CommonPaymentSystem e) {
            var intent = new Intent(this, typeof(CommonWithdrawForm));
            // ReorderToFront with ClearTop brings an existing withdraw form forward instead of
            // stacking a new one.
            intent.AddFlags(ActivityFlags.ReorderToFront);
            intent.AddFlags(ActivityFlags.ClearTop);
            // The chosen system travels as a binary-serialized object under a shared key that the
            // withdraw form reads back.
            intent.PutExtra(Core.Resources.Strings.paramCommonPaymentSystem, Serializer.BinarySerializeObject(e));
            StartActivity(intent);
            OverridePendingTransition(Resource.Animation.lefttoright, Resource.Animation.copyservershutohide);
        }

        void onStart(object sender, EventArgs e) {
            Intent intent = new Intent(this, typeof(CommonWebScreen));
            intent.PutExtra(Constants.IntentKeys.HeadingResource, GetString(Resource.String.deposit_to));
            intent.PutExtra(Constants.IntentKeys.PageContent, Constants.IntentKeys.AboutPaymentSystem);
            intent.PutExtra("", "");
            this.StartActivity(intent);
            OverridePendingTransition(Resource.Animation.lefttoright, Resource.Animation.copyservershutohide);
        }
        #endregion
    }
}
