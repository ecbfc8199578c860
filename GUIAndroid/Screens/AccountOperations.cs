/*
 * Shows the account's operations as a paged list. Pages of 64 items are fetched through
 * OperationsManager and bound to a ListView through OperationsAdapter. The current page number
 * survives activity recreation through the saved-state bundle. Resume, pull-to-refresh, the
 * refresh menu item and pagination clicks all load data through LoadCustomerDataAsync. That method
 * registers a cancellation source in the inherited ctsList, updates the pager, shows either the
 * rows or an error with a retry action, and after a success keeps the refresh item locked for
 * three seconds.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;

using MonoDroid.Pagination;


using Core;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using Android.Content.PM;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// Rotation, screen-size and keyboard changes do not recreate the activity, so the fields keep
    /// their values. The intent filter lets browsable links with scheme bcapp, host payment and
    /// path /fail open this screen.
    /// </summary>
    [Activity(
        Label = "",
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.KeyboardHidden)]
    [IntentFilter(new[] { "android.intent.action.VIEW" }, Categories = new[] { "android.intent.category.DEFAULT", "android.intent.category.BROWSABLE" }, DataScheme = "bcapp", DataHost ="payment", DataPath ="/fail")]
    public class AccountOperations : AuthorizationRequiredActivity
    {
        // Starts with an empty dictionary keyed by long, and SetData replaces it after each
        // successful load.
        OperationsAdapter operationsAdapter;
        ListView operationsListView;
        PaginationView bottomPagination;
        // A 1-based page number passed straight to GetOperationsTaskAsync and to the pager.
        int currenctPage;
        // Serves both as the request size and as the divisor for the page count.
        const int PageSize = 64;
        const string PageNumberState = "PageNumberState";

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetSupportProgressBarVisibility(false);

            SetContentView(Resource.Layout.Empty);
            SetSlidingMenuView(Resource.Layout.AccountOperations);

            CreateSlidingMenu(Resource.String.AccountOperations);

            operationsAdapter = new OperationsAdapter(this, new Dictionary<long, Operation>());
            operationsListView = FindViewById<ListView>(Resource.Id.operationsListView);
            operationsListView.Adapter = operationsAdapter;
            bottomPagination = FindViewById<PaginationView>(Resource.Id.gamePaginatonView);
            bottomPagination.PageClicked += HandlePageClicked;

            // When the activity is restored, the saved page is kept and the method returns before
            // resetting it to 1. Rows are loaded later, in OnResume.
            if(bundle != null)
            {
                currenctPage = bundle.GetInt(PageNumberState);
                Logging.Log("OnCreate from saved state");
                return;
            }

            currenctPage = 1;
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            Logging.Log("OnSaveInstanceState");
            base.OnSaveInstanceState(outState);
            outState.PutInt(PageNumberState, currenctPage);
        }

        protected override async void OnResume()
        {
            Logging.Log("OnResume");
            base.OnResume();

            SetAnalyticsScreen("AccountOperations");

            HighlightItem(MenuItemId.AccountOperations);

            // Passes false, so rows already shown stay visible until the new result replaces them.
            if (AuthorizationManager.IsAuthorized)
            {
                await LoadCustomerDataAsync(false);
            }
        }

        protected override async void HandleRefresh(object sender, EventArgs e)
        {
            // Loads only while the refresher reports not clickable, but the spinner is stopped in
            // either case.
            if (!refresher.Clickable)
            {
                await LoadCustomerDataAsync(false);
            }

            refresher.Refreshing = false;
        }

        private async Task LoadCustomerDataAsync(bool forceDataDownload)
        {
            try
            {
                // When ClearAsyncOperations returns true, no new request is started.
                if (ClearAsyncOperations())
                {
                    return;
                }

                var ct = new CancellationTokenSource();
		
                // Registered in the shared list so other members can cancel it. It is removed
                // after the request only if it was not cancelled.
                ctsList.Add(ct);
		
                CancellationToken cancellationToken = ct.Token;
		
                AdjustRefreshMenuItem();

                try
                {
                    ShowLoading();
                    // A page change empties the list first, so rows from the old page are not
                    // shown while the new one loads.
                    if (forceDataDownload)
                    {
                        operationsAdapter.SetData(new Dictionary<long, Operation>());
                        operationsAdapter.NotifyDataSetChanged();
                    }

                    var result = await OperationsManager.GetOperationsTaskAsync(cancellationToken, (currenctPage), PageSize, 0, LanguageMapper.CurrentLanguage);

                    HideLoading();

                    if (!cancellationToken.IsCancellationRequested)
                    {
                        ctsList.Remove(ct);
                    }

                    AdjustRefreshMenuItem();
                    if (result.Error == null)
                    {
                        // The page count is rounded up. For example, 130 items / 64 = 2.03, which
                        // gives 3 pages, and exactly 128 gives 2. The pager is updated even when
                        // the screen is no longer visible.
                        bottomPagination.Init((int)Math.Ceiling(result.TotalItemsCount / (double)PageSize), currenctPage);
                    }

                    // If the screen is hidden, the rows, hints and errors are left untouched.
                    if (!isVisible)
                    {
                        return;
                    }

                    refresher.Refreshing = false;

                    if (result.Error == null)
                    {
                        HideErrorDetails();

                        operationsAdapter.SetData(result.Items);
                        operationsAdapter.NotifyDataSetChanged();

                        if (result.Items.Count < 1)
                        {
                            ShowHint(Resource.String.NoDataFound);
                        }

                        // Scrolls back to the top with the call the running API level offers: 11
                        // and above, 8 to 10, or an instant jump below 8.
                        if ((int)Build.VERSION.SdkInt >= 11)
                        {
                            operationsListView.SmoothScrollToPositionFromTop(0, 0);
                        }
                        else if ((int)Build.VERSION.SdkInt >= 8)
                        {
                            operationsListView.SmoothScrollToPosition(0);
                        }
                        else
                        {
                            operationsListView.SetSelectionFromTop(0, 0);
                        }
                    }
                    else
                    {
                        if (!cancellationToken.IsCancellationRequested)
                        {
                            // The retry action repeats the load with the same forceDataDownload
                            // flag. Cancelled requests show no error.
                            ShowErrorDetails(Resource.String.OperationsLoadError, result.Error, async () => await LoadCustomerDataAsync(forceDataDownload));
                        }
                    }

                    // Only a success holds the lock for three seconds. The finally block releases
                    // it on every path, including errors and exceptions.
                    if (result.Error == null)
                    {
                        LockRefreshItem(true);
                        await Task.Delay(3000);
                    }
                }
                finally
                {
                    LockRefreshItem(false);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported to analytics and not rethrown, since callers of these
                // async void handlers cannot observe them.
                LogAnalyticsException(ex);
            }
        }

        async void HandlePageClicked(object sender, int page)
        {
            // Choosing a different page clears the list before loading, while re-clicking the
            // current page reloads it in place.
            var forceDataDownload = currenctPage != page;

            currenctPage = page;

            await LoadCustomerDataAsync(forceDataDownload);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.RefreshMenu, menu);
            // Captured here for AdjustRefreshMenuItem and the drawer handlers.
            refreshMenuItem = menu.FindItem(Resource.Id.action_refresh);
            AdjustRefreshMenuItem();

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.action_refresh:
                    {
                        RunOnUiThread(async () => await LoadCustomerDataAsync(false));

                        return true;
                    }

                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        protected override void OnDrawerOpened(object sender, ActionBarDrawerEventArgs e)
        {
            base.OnDrawerOpened(sender, e);
            // Uses the item captured in OnCreateOptionsMenu to hide refresh while the drawer is
            // open and show it again when it closes.
            refreshMenuItem.SetVisible(false);
        }

        protected override void OnDrawerClosed(object sender, ActionBarDrawerEventArgs e)
        {
            base.OnDrawerClosed(sender, e);
            refreshMenuItem.SetVisible(true);
        }

        protected override void OnStop()
        {
            base.OnStop();
        }
    }
}
