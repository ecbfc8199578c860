/*
 * Shows the live sports as a checkable list and opens the live events screen for the checked
 * sports, or for a single tapped sport. On resume, a cached copy of the sport list no older than
 * CacheLifetimeSeconds is shown at once, and then a fresh list is requested from BetsManager. The
 * reply is stored in dataResult and pushed into the adapter, and a countdown driven by the
 * autorefresh timer repeats the request periodically. dataRefreshMoment is set only when a server
 * reply arrives, and OnStop writes the list back to the cache only in that case. The checked sport
 * ids pass between the adapter, the saved instance state and the next screen through the same
 * string-resource key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net.Wifi;
using Android.OS;
using Android.Preferences;
using Android.Util;
using Android.Views;
using Android.Widget;
using Core.BL;
using static Core.BL.CommonForm;
using Core.BL.HybridCart;
using Core.BL.Managers;
using Core.DL;
using Newtonsoft.Json;
using WebSocket4Net;

namespace GUIAndroid.Screens
{
    [Activity(Label = "@string/transparent", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation
                                                                    | Android.Content.PM.ConfigChanges.ScreenSize
                                                                    | Android.Content.PM.ConfigChanges.KeyboardHidden)]
    public class LiveBetsSportTypesScreen : AutorefreshActivity
    {
        #region events

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Thirty is the starting value; OnResume later replaces it with the user's preference,
            // and never lets it fall below 30.
            dataAutorefreshInterval = 30;

            SetContentView(Resource.Layout.LiveBetsSportTypesScreen);

            if (bundle != null)
            {
                // Restores the ids written by OnSaveInstanceState under the same key, so a
                // recreated activity knows which sports were checked.
                checkedSportIds = bundle.GetLongArray(GetString(Resource.String.checked_sport_ids));
            }

            btnContinue = FindViewById<Button>(Resource.Id.btnContinue);
            gcTypes = FindViewById<ListView>(Resource.Id.gcTypes);

            // Starts empty; rows appear only after OnResume loads cached or server data and calls
            // SetData.
            adapter = new SportTypesAdapter(this, new Dictionary<long, SportType>());

            gcTypes.ItemsCanFocus = false;

            CreateSlidingMenu(Resource.String.live_bets_label);
            SetSlidingMenuView(Resource.Layout.generic_sliding_menu);

            // Each timer tick feeds AutorefreshAction, which counts ticks and triggers a refresh
            // once the interval has passed.
            autorefreshTimer.Elapsed += HandleUnderlyingTimerElapsed;

            btnContinue.Click += BtnContinueClick;
            SetSupportProgress(autorefreshProgress);

            gcTypes.Adapter = adapter;
            // Stays hidden until UpdateContinueButton finds at least one checked sport.
            btnContinue.Visibility = ViewStates.Gone;
            gcTypes.ItemClick += GcTypesOnItemClicked;
            adapter.ItemsSelectionChanged += AdapterOnItemsSelectionChanged;
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            Core.Logging.Log(GetString(Resource.String.log_livebets_list_screen_saving_state));
            base.OnSaveInstanceState(outState);
            // ToArray works before any refresh because checkedSportIds starts as an empty array
            // rather than null.
            outState.PutLongArray(GetString(Resource.String.checked_sport_ids), checkedSportIds.ToArray());
        }

        private async Task SaveDataToCache()
        {
            try
            {
                // Only data received from the server has a refresh moment, so a list that was
                // itself loaded from the cache is not written back under a new timestamp.
                if (dataRefreshMoment.HasValue)
                {
                    await CachingManager.PutData(dataResult, Resources.GetString(Resource.String.cache_live_sports), dataRefreshMoment.Value);
                }
            }
            catch (Exception ex)
            {
                LogAnalyticsException(ex);
            }
        }

        private async Task PrepareData()
        {
            try
            {
                // The second argument is the moment CacheLifetimeSeconds (300) before now, which
                // bounds the age of cached data that is accepted.
                var result = await CachingManager.GetData<Dictionary<long, SportType>>(Resources.GetString(Resource.String.cache_live_sports), DateTime.UtcNow.AddSeconds(-CacheLifetimeSeconds));
                if (result != null)
                {
                    dataResult = result;
                }
                else
                {
                    // A cache miss or a failed read leaves an empty dictionary, so dataResult is
                    // never null after this method.
                    dataResult = new Dictionary<long, SportType>();
                }
            }
            catch (Exception ex)
            {
                dataResult = new Dictionary<long, SportType>();
                LogAnalyticsException(ex);
            }
            // Marks the current data as coming from the cache, not from the server, which keeps
            // SaveDataToCache from storing it again.
            dataRefreshMoment = null;
        }

        protected override async void OnResume()
        {
            Core.Logging.Log(GetString(Resource.String.log_livebets_list_screen_resumed));
            base.OnResume();

            HighlightItem(MenuItemId.LiveBets);
            SetAnalyticsScreen(Resources.GetString(Resource.String.analytics_screen_live_bets));

            // Removing the handler before adding it prevents a duplicate subscription when the
            // activity resumes several times without being stopped.
            HybridCartManager.CartChanged -= RequestCartUpdate;
            HybridCartManager.CartChanged += RequestCartUpdate;
            RequestCartUpdate();

            // The preference is stored as a string, and "30" is used when it is absent.
            dataAutorefreshInterval = int.Parse(PreferenceManager.GetDefaultSharedPreferences(this).GetString(GetString(Resource.String.live_autorefresh_key), "30"));

            if (dataAutorefreshInterval < 30)
            {
                dataAutorefreshInterval = 30;
            }

            await PrepareData();
            // Cached rows are shown right away when there are any; the server request below then
            // replaces them.
            if (dataResult.Count > 0)
            {
                UpdateContinueButton();
                adapter.SetData(dataResult);
                adapter.NotifyDataSetChanged();
            }

            await refreshSportTypes();
        }

        protected override async void HandleRefresh(object sender, EventArgs e)
        {
            // The manual pull-to-refresh only starts a request when the refresher is not
            // clickable, and the spinner is always cleared afterwards.
            if (!refresher.Clickable)
            {
                await refreshSportTypes();
            }
            refresher.Refreshing = false;
        }

        protected override async void OnStop()
        {
            base.OnStop();
            // Unsubscribes while the screen is stopped; OnResume subscribes again.
            HybridCartManager.CartChanged -= RequestCartUpdate;

            await SaveDataToCache();
        }

        public async Task refreshSportTypes()
        {
            try
            {
                // Captures the current selection before the list is replaced, so it survives the
                // refresh.
                checkedSportIds = adapter.GetCheckedItemIds();
                // When ClearAsyncOperations returns true, no request is started.
                if (ClearAsyncOperations())
                {
                    return;
                }

                var cancellationTokenSource = new CancellationTokenSource();
                // Registering the source in ctsList makes this request reachable from the shared
                // cancellation handling, and it is removed below only if it was not cancelled.
                ctsList.Add(cancellationTokenSource);
                CancellationToken linkedToken = cancellationTokenSource.Token;

                StopAutorefreshCountdown();

                AdjustRefreshMenuItem();

                try
                {
                    var res = await BetsManager.GetLiveSportsTaskAsync(linkedToken, LanguageMapper.CurrentLanguage);

                    HideLoading();

                    if (!linkedToken.IsCancellationRequested)
                    {
                        ctsList.Remove(cancellationTokenSource);
                    }

                    AdjustRefreshMenuItem();

                    // A reply that arrives after the screen became invisible is dropped, but the
                    // finally block still unlocks the refresh item.
                    if (!isVisible)
                    {
                        return;
                    }

                    // A cancelled request must not overwrite the list with stale data.
                    if (!linkedToken.IsCancellationRequested)
                    {
                        OnSportTypesReceived(res.Reply, res.Error);
                    }

                    if (isVisible)
                    {
                        StartAutorefreshCountdown();
                    }

                    refresher.Refreshing = false;

                    if (res.Error == null)
                    {
                        // After a successful load, the refresh item stays locked for three seconds
                        // and is unlocked in the finally block, which limits how often refreshes
                        // can be triggered.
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
                LogAnalyticsException(ex);
            }
        }

        public void OnSportTypesReceived(Dictionary<long, SportType> res, CallError error)
        {
            // Set even on error, so after a failed request OnStop caches the empty dictionary
            // assigned below.
            dataRefreshMoment = DateTime.UtcNow;
            if (error != null)
            {
                // The retry action shown with the error starts a new refreshSportTypes call.
                ShowErrorDetails(Resource.String.generic_error, error, async () => await refreshSportTypes());
                dataResult = new Dictionary<long, SportType>();
            }
            else
            {
                HideErrorDetails();

                dataResult = res;

                // A successful but empty reply shows the "no events" hint instead of an error.
                if (res.Count < 1)
                {
                    ShowHint(Resource.String.live_bets_inactvie_no_event);
                }
                else
                {
                    HideHint();
                }
            }

            UpdateContinueButton();

            adapter.SetData(dataResult);
            adapter.NotifyDataSetChanged();
        }

        private void AdapterOnItemsSelectionChanged(object sender)
        {
            UpdateContinueButton();
        }

        private void UpdateContinueButton()
        {
            // Re-reads the selection from the adapter, so checkedSportIds always matches what is
            // currently checked when the continue button is pressed.
            checkedSportIds = adapter.GetCheckedItemIds();

            // Property animations exist only from Honeycomb on; older devices just toggle
            // visibility on the next line.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
            {
                btnContinue.Animate().Alpha(checkedSportIds.Count() > 0 ? 1 : 0).SetDuration(250).Start();
            }
            btnContinue.Visibility = checkedSportIds.Count() > 0 ? ViewStates.Visible : ViewStates.Gone;
        }
        #endregion

        #region events
        void BtnContinueClick(object sender, EventArgs e)
        {
            var evList = new Intent(this, typeof(LiveBetsEventsListScreen));
            // Passes every checked sport id as a long array.
            evList.PutExtra(GetString(Resource.String.checked_sport_ids), checkedSportIds);
            StartActivity(evList);
            OverridePendingTransition(Resource.Animation.fadein, Resource.Animation.fadeout);
        }

        void GcTypesOnItemClicked(object sender, AdapterView.ItemClickEventArgs e)
        {
            var evList = new Intent(this, typeof(LiveBetsEventsListScreen));
            // A row tap bypasses the checkboxes and sends only that row's id, still as a
            // one-element array, so the events screen reads the same extra type in both cases.
            evList.PutExtra(GetString(Resource.String.checked_sport_ids), new[] { e.Id });
            StartActivity(evList);
            OverridePendingTransition(Resource.Animation.fadein, Resource.Animation.fadeout);
        }

        void HandleUnderlyingTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The Elapsed handler of a System.Timers timer can run off the UI thread, so the view
            // work is posted to the UI thread.
            RunOnUiThread(AutorefreshAction);
        }

        async void AutorefreshAction()
        {
            // Ticks are counted even while the screen is hidden, so a due refresh happens on the
            // first visible tick.
            autorefreshProgress++;
            if (!isVisible)
            {
                return;
            }
            // Scales the tick count to the 0–10000 progress range; for example, with an interval
            // of 30 and 15 ticks, 15 * 10000 / 30 = 5000, which is half way.
            SetSupportProgress(autorefreshProgress * 10000 / dataAutorefreshInterval);

            // The refresh fires on the tick after the interval is reached, for example on the 31st
            // tick for an interval of 30, and the count then restarts from zero.
            if (autorefreshProgress <= dataAutorefreshInterval)
            {
                return;
            }
            autorefreshProgress = 0;

            Core.Logging.Log(GetString(Resource.String.log_autorefreshing_live_sport_types_screen));
            await refreshSportTypes();
        }
        #endregion

        #region chart

        private void RequestCartUpdate()
        {
            // The badge item exists only after OnCreateOptionsMenu has run; earlier cart events
            // are ignored and OnCreateOptionsMenu requests an update itself.
            if (shopBadgeMenuItem != null)
            {
                RunOnUiThread(UpdateCart);
            }
        }

        private void UpdateCart()
        {
            var shopBagPriceView = ((RelativeLayout)shopBadgeMenuItem.ActionView).FindViewById<TextView>(Resource.Id.markTextView);

            var cart = HybridCartManager.CurrentCart;
            if (cart?.Items != null)
            {
                shopBagPriceView.Text = cart.Items.Count.ToString();
            }
            else
            {
                // Clears the count text when there is no cart or it has no item list.
                shopBagPriceView.Text = null;
            }

            // The badge is shown only to authorised users with at least one item in the cart.
            shopBadgeMenuItem.SetVisible(HybridCartManager.CurrentCart?.Items?.Count > 0 && AuthorizationManager.IsAuthorized);
        }

        #endregion

        #region option menu
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_live_bets_sport_types, menu);
            refreshMenuItem = menu.FindItem(Resource.Id.action_refresh);

            selectAllMenuItem = menu.FindItem(Resource.Id.action_select_all_items);
            deselectAllMenuItem = menu.FindItem(Resource.Id.action_deselect_all_items);
            shopBadgeMenuItem = menu.FindItem(Resource.Id.action_bets_shop);
            shopBadgeMenuItem.SetActionView(Resource.Layout.menu_item_shop_bag);

            var menuCart = (RelativeLayout)shopBadgeMenuItem.ActionView;
            menuCart.FindViewById<ImageView>(Resource.Id.iconImageView).SetImageResource(Resource.Drawable.shop_assistant_pressed);
            menuCart.Click += NavigateToCart;

            // Fills the badge now, because cart changes that arrived before the menu existed were
            // skipped by RequestCartUpdate.
            RequestCartUpdate();
            AdjustRefreshMenuItem();

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.action_refresh:
                    Core.Logging.Log(GetString(Resource.String.log_refresh_action_from_live_sport_types_screen));
                    // Manual refresh goes through the same refreshSportTypes path as the
                    // autorefresh and the error retry.
                    RunOnUiThread(RefreshAction);
                    return true;
                case Resource.Id.action_filter:
                    var tst = Android.Widget.Toast.MakeText(this, "Filtering is not available in this version. Please update.", ToastLength.Long);
                    tst.Show();
                    return true;
                case Resource.Id.action_select_all_items:
                    Core.Logging.Log("Select all sport types option selected on live sport types screen");
                    // After changing the selection in bulk, the list is redrawn and the continue
                    // button is updated to match the new selection.
                    adapter.SelectAllItems();
                    adapter.NotifyDataSetChanged();
                    UpdateContinueButton();
                    return true;
                case Resource.Id.action_deselect_all_items:
                    Core.Logging.Log("Deselect all sport types option selected on live sport types screen");
                    adapter.DeselectAllItems();
                    adapter.NotifyDataSetChanged();
                    UpdateContinueButton();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        async void RefreshAction()
        {
            await refreshSportTypes();
        }

        void NavigateToCart(object sender, EventArgs e)
        {
            Core.Logging.Log(GetString(Resource.String.log_optionmenu_item_selected_navigation_to_cart_from_live_sport_types));
            StartActivity(typeof(CartEditCheckout));
            OverridePendingTransition(Resource.Animation.fadein, Resource.Animation.fadeout);
        }

        #endregion

        #region Drawer
        protected override void OnDrawerOpened(object sender, ActionBarDrawerEventArgs e)
        {
            base.OnDrawerOpened(sender, e);
            // Hides the screen's action items while the drawer is open.
            selectAllMenuItem.SetVisible(false);
            refreshMenuItem.SetVisible(false);
            shopBadgeMenuItem.SetVisible(false);
            deselectAllMenuItem.SetVisible(false);
        }

        protected override void OnDrawerClosed(object sender, ActionBarDrawerEventArgs e)
        {
            base.OnDrawerClosed(sender, e);
            selectAllMenuItem.SetVisible(true);
            refreshMenuItem.SetVisible(true);
            // Instead of forcing the badge visible, its visibility is recomputed from the cart and
            // authorisation state.
            RequestCartUpdate();
            deselectAllMenuItem.SetVisible(true);
        }
        #endregion

        /// <summary>
        /// Age limit, in seconds, for cached sport lists accepted by PrepareData.
        /// </summary>
        private const long CacheLifetimeSeconds = 300L;
        private Dictionary<long, SportType> dataResult;
        /// <summary>
        /// Null when the data in dataResult came from the cache or has not been loaded yet;
        /// otherwise holds the UTC time of the last server reply.
        /// </summary>
        private DateTime? dataRefreshMoment;
        private Button btnContinue;
        private ListView gcTypes;
        private SportTypesAdapter adapter;
        private IMenuItem selectAllMenuItem;
        private IMenuItem deselectAllMenuItem;
        private IMenuItem shopBadgeMenuItem;
        /// <summary>
        /// Starts as an empty array so that saving state and navigating work before any selection
        /// has been read from the adapter.
        /// </summary>
        private long[] checkedSportIds = new long[] { };
    }
}
