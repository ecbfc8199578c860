/*
 * Shows an event's statistics page as HTML in a WebView, identified by a link passed in through
 * NewInstance and kept across recreation. A load starts when the view is created, on a
 * pull-to-refresh, and from the refresh menu item; each route ends in GetPage. GetPage relies on
 * state from the base class: the ctsList of cancellation sources, the refresher and the refresh
 * menu item. After a successful load, the refresh item stays locked for three seconds unless the
 * load's token is cancelled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Core.BL.Managers;
using Core.DL;

namespace GUIAndroid.Screens
{
    public class EventStatisticsFragment : RefreshableFragment
    {
        /// <summary>
        /// The link goes into the Arguments bundle rather than a constructor, so Android can
        /// rebuild the fragment with the same link.
        /// </summary>
        public static EventStatisticsFragment NewInstance(string link)
        {
            var f = new EventStatisticsFragment
            {
                Arguments = new Bundle()
            };
            f.Arguments.PutString(Constants.LINK, link);
            return f;
        }

        WebView wv;
        string link;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            base.HasOptionsMenu = true;

            // The saved state is read first, so a recreated fragment uses the link written by
            // OnSaveInstanceState rather than the original arguments.
            if (savedInstanceState != null)
            {
                link = savedInstanceState.GetString(Constants.LINK);
            }
            else
            {
                link = Arguments.GetString(Constants.LINK);
            }
        }


        protected override async void HandleRefresh(object sender, EventArgs e)
        {
            // A page load is started only when the refresher is not clickable; either way, the
            // spinner is turned off afterwards.
            if (!refresher.Clickable)
            {
                await GetPage();
            }
            refresher.Refreshing = false;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.EventStatistics, container, false);
        }

        public override async void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            wv = view.FindViewById<WebView>(Resource.Id.ScoreDescriptionWebView);
            // The view must be found before GetPage runs, because GetPage writes the HTML into wv.
            await GetPage();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString(Constants.LINK, link);
        }

        private async Task GetPage()
        {
            try
            {
                // A true result from ClearAsyncOperations (a load was pending and is now cancelled)
                // ends the load before anything is shown or registered.
                if (ClearAsyncOperations()) return;

                var cts = new CancellationTokenSource();

                // The token is registered before the request starts, so a later
                // ClearAsyncOperations call can see this load as pending.
                ctsList.Add(cts);
                AdjustRefreshMenuItem();

                try
                {
                    ShowLoading();

                    var result = await StatisticsManager.GetEventStatisticTaskAsync(
                        cts.Token,
                        link,
                        LanguageMapper.CurrentLanguage);

                    // A null Activity means the fragment is no longer attached, so all UI updates
                    // and the lock delay are skipped.
                    if (Activity != null)
                    {
                        HideLoading();

                        // The source is removed from the list only when it was not cancelled.
                        if (!cts.Token.IsCancellationRequested)
                        {
                            ctsList.Remove(cts);
                        }

                        AdjustRefreshMenuItem();

                        // A cancelled load shows neither its error nor its HTML.
                        if (!cts.Token.IsCancellationRequested)
                        {
                            if (result.Error != null)
                            {
                                (Activity as SlidingMenuActivity).ShowErrorDetails(Resource.String.HasErrorsWhileLoading, result.Error, null);
                            }
                            else
                            {
                                wv.LoadDataWithBaseURL(null, result.Html, "text/html", "utf-8", null);
                            }
                        }

                        refresher.Refreshing = false;

                        // The lock applies only after a load without an error. Cancelling the
                        // token ends the 3000 ms delay early, and the OperationCanceledException
                        // is swallowed.
                        if (result.Error == null)
                        {
                            LockRefreshItem(true);
                            if (!cts.Token.IsCancellationRequested)
                            {
                                try
                                {
                                    await Task.Delay(3000, cts.Token);
                                }
                                catch (OperationCanceledException) { }
                            }
                        }
                    }

                }
                finally
                {
                    // This runs on every path, including errors and exceptions, so the refresh
                    // item is never left locked.
                    LockRefreshItem(false);
                }


                cts = null;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, because the async void callers would
                // otherwise let them escape.
                LogAnalyticsException(ex);
            }
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.refresh_item, menu);
            // The item is kept so that AdjustRefreshMenuItem can update it later.
            refreshMenuItem = menu.FindItem(Resource.Id.RefreshButton);
            base.OnCreateOptionsMenu(menu, inflater);
            AdjustRefreshMenuItem();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var id = item.ItemId;
            if (id == Resource.Id.RefreshButton)
            {
                // Without an attached Activity, the press is still consumed but nothing loads.
                if (Activity != null)
                    ((Android.App.Activity)Activity).RunOnUiThread(async () =>
                        await GetPage());
                return true;
            }
            return base.OnOptionsItemSelected
              (item);
        }

        public override async void OnResume()
        {
            base.OnResume();
            // The analytics screen name is set again each time the fragment resumes.
            SetAnalyticsScreen(Constants.STATISTICS_EVENT);
        }
    }
}
