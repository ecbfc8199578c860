/*
 * Shows the events of a fixed set of championships in an expandable list, grouped by championship,
 * with a time-window filter, expand/collapse-all and a cart badge in the toolbar. On resume it
 * shows fresh-enough held data directly; otherwise it loads the local cache, shows it if it holds
 * a requested championship, and then fetches from BetsManager. A reply runs through
 * OnEventsReceived into DoFilter, which builds the `championships` dictionary that both the
 * adapter and click handling index by position. Collapsed group ids and championship ids survive
 * recreation through the saved-state bundle. Data from a successful fetch is written to the cache
 * in OnStop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using GUIAndroid;
using GUIAndroid.Adapters;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using Android.App;
using XamDroid.ExpandableRecyclerView;
using static Core.BL.CommonForm;
using Core.BL.HybridCart;
using static Core.BL.Managers.HybridCartManager;
using Android.Runtime;
using Android.Support.Design.Widget;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// OnAttach throws unless the host activity implements IFilterableByBeginDate and
    /// IEventSelectionListener, so later casts of Activity to these interfaces depend on that
    /// check.
    /// </summary>
    public class BetsEventsListFragment : RefreshableFragment
    {
        /// <summary>
        /// Full reply keyed by sport id, replaced as a whole by a successful fetch or a cache load;
        /// DoFilter and the cache write both read it.
        /// </summary>
        Dictionary<long, SportType> sports = new Dictionary<long, SportType>();
        /// <summary>
        /// Championships currently on screen, rebuilt by DoFilter; group positions in the list are
        /// positions in this dictionary's enumeration.
        /// </summary>
        Dictionary<long, Championship> championships = new Dictionary<long, Championship>();

        /// <summary>
        /// Ids of the championships to show, read from the arguments or from saved state in
        /// OnCreateView.
        /// </summary>
        long[] championshipIds = new long[0];
        /// <summary>
        /// Ids (not positions) of groups the user collapsed, so DoFilter can keep them collapsed
        /// after data changes.
        /// </summary>
        List<long> collapsedGroups = new List<long>();
        private const string CHAMPIONSHIP_IDS = "CHAMPIONSHIP_IDS";
        private const string COLLAPSED_GROUPS = "COLLAPSED_GROUPS";
        /// <summary>
        /// Seconds (600 = ten minutes); used as the cache age limit and as the age after which
        /// OnResume fetches again.
        /// </summary>
        private const long CACHING_TIME = 600;

        /// <summary>
        /// Filled by OnEventsReceived with the requested championships and handed to the adapter
        /// when it is created.
        /// </summary>
        private Dictionary<long, Championship> filteredChampionships = new Dictionary<long, Championship>();
        /// <summary>
        /// Set only by a successful fetch and cleared by a cache load or write, so a value means
        /// `sports` holds data not yet cached.
        /// </summary>
        private DateTime? lastUpdateTime;
        // The time of the last reply; unlike lastUpdateTime it is not cleared when the cache is written.
        private DateTime? fetchedTime;
        /// <summary>
        /// Index of the chosen time-window option; 0 means no limit, 1 to 7 map to windows from 1
        /// hour to 2 days in DoFilter.
        /// </summary>
        private int historyTimeFilter = 0;
        private OfflineBetsChampionshipsExpandableListAdapter eventsListAdapter;
        private ExpandableListView championshipsExpandableListView;
        private IMenuItem cartMenuItem;
        private IMenuItem calendarMenuItem;
        private IMenuItem expandAllMenuItem;
        private IMenuItem collapseAllMenuItem;

        /// <summary>
        /// Ids go into Arguments so they are still there when the system recreates the fragment;
        /// OnCreateView reads them when there is no saved state.
        /// </summary>
        public static BetsEventsListFragment NewInstance(long[] championshipIds)
        {
            var args = new Bundle();
            args.PutLongArray(CHAMPIONSHIP_IDS, championshipIds);
            return new BetsEventsListFragment{ Arguments = args };
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without this, OnCreateOptionsMenu is not called and the menu fields stay null.
            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.events, menu);
            calendarMenuItem = menu.FindItem(Resource.Id.calendarItem);
            refreshMenuItem = menu.FindItem(Resource.Id.refreshMenuItem);
            expandAllMenuItem = menu.FindItem(Resource.Id.menuExpandAll);
            collapseAllMenuItem = menu.FindItem(Resource.Id.menuCollapseAll);
            cartMenuItem = menu.FindItem(Resource.Id.menuCart);
            // With a custom action view, taps arrive through the view's Click handler rather than
            // OnOptionsItemSelected.
            cartMenuItem.SetActionView(Resource.Layout.shoppingCheckoutButton);
            (cartMenuItem.ActionView as RelativeLayout).FindViewById<ImageView>(Resource.Id.cartIcon).SetImageResource(Resource.Drawable.toolbar_cart_icon);
            (cartMenuItem.ActionView as RelativeLayout).Click += CartMenuItemOnClick;

            // These updates run here because the menu fields were null until now;
            // UpdateCalendarItem and OnCartChanged return early while their item is null.
            OnCartChanged();
            AdjustRefreshMenuItem();
            UpdateCalendarItem();
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.refreshMenuItem:
                    // The async lambda lets the handler return true at once while the fetch
                    // continues.
                    Activity.RunOnUiThread(async () =>
                    {
                        await refreshEvents();
                    });
                    return true;
                case Resource.Id.calendarItem:
                    (Activity as IFilterableByBeginDate).ShowFilterRequested(Resources.GetStringArray(Resource.Array.history_time_filter_options), historyTimeFilter);
                    return true;
                case Resource.Id.menuExpandAll:
                    int groupPosition = 0;
                    // Clearing first means later DoFilter runs will expand every group again.
                    collapsedGroups.Clear();
                    while (groupPosition < eventsListAdapter.GroupCount)
                    {
                        championshipsExpandableListView.ExpandGroup(groupPosition);
                        groupPosition++;
                    }
                    return true;
                case Resource.Id.menuCollapseAll:
                    groupPosition = 0;
                    // Each id is recorded before collapsing so DoFilter keeps these groups
                    // collapsed after a refresh; the GroupCollapse handler skips ids already
                    // present.
                    collapsedGroups.Clear();
                    while (groupPosition < eventsListAdapter.GroupCount)
                    {
                        collapsedGroups.Add(eventsListAdapter.GetGroupId(groupPosition));
                        championshipsExpandableListView.CollapseGroup(groupPosition);
                        groupPosition++;
                    }
                    return true;
                default:
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Pull-to-refresh fetches only while the refresher is not clickable; the spinner is
        /// cleared in either case.
        /// </summary>
        protected override async void HandleRefresh(object sender, EventArgs e)
        {
            if (!refresher.Clickable)
            {
                await refreshEvents();
            }
            refresher.Refreshing = false;
        }

        public async Task refreshEvents()
        {
            // When the base class's ClearAsyncOperations returns true, no request is started.
            if (ClearAsyncOperations())
                return;

            var cts = new CancellationTokenSource();
            // The source is removed from ctsList again only when its reply arrives uncancelled.
            ctsList.Add(cts);
            var token = cts.Token;
            AdjustRefreshMenuItem();

            try
            {
                try
                {
                    ShowLoading();
                    var res = await BetsManager.GetOfflineEventsByChampTaskAsync(token, championshipIds, false, LanguageMapper.CurrentLanguage);
                    HideLoading();
                    // The fragment may have been detached during the await; returning here skips
                    // all view work, and the finally block also checks Activity.
                    if (Activity == null)
                        return;
                    if (!token.IsCancellationRequested)
                        ctsList.Remove(cts);
                    // On error, `sports` and both timestamps keep their old values, so earlier
                    // data stays usable and the cache is not overwritten.
                    if (res.Error == null)
                    {
                        sports = res.Reply;
                        // lastUpdateTime marks data for the cache write in OnStop; fetchedTime
                        // drives the freshness check in OnResume.
                        lastUpdateTime = fetchedTime = DateTime.UtcNow;
                    }
                    AdjustRefreshMenuItem();
                    // A cancelled request's reply is not displayed.
                    if (!token.IsCancellationRequested)
                        OnEventsReceived(res.Reply, res.Error);
                    refresher.Refreshing = false;
                    // The refresh item stays locked for 3 seconds after each reply, then the
                    // finally block unlocks it if the fragment is still attached.
                    LockRefreshItem(true);
                    await Task.Delay(3000);
                }
                finally
                {
                    if (Activity != null)
                        LockRefreshItem(false);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so awaiting callers such as HandleRefresh and
                // OnResume never see a fault.
                LogAnalyticsException(ex);
            }
        }

        /// <summary>
        /// With no error, every caller passes the same dictionary that is held in `sports`, which
        /// is what DoFilter reads. On error, the retry callback runs refreshEvents again.
        /// </summary>
        public void OnEventsReceived(Dictionary<long, SportType> res, CallError error)
        {
            if (error != null)
            {
                ((SlidingMenuActivity)Activity).ShowErrorDetails(Resource.String.error_title, error, async () => { await refreshEvents(); });
                return;
            }

            filteredChampionships.Clear();

            // Filter championships
            foreach (var sport in res.Values)
            {
                foreach (var championship in sport.Championships.Values.Where(ch => championshipIds.Contains(ch.Id)))
                {
                    // Dictionary.Add throws on a repeated key, so a championship id must appear
                    // under only one sport.
                    filteredChampionships.Add(championship.Id, championship);
                }
            }

            DoFilter();
        }

        private void DoFilter()
        {
            // The window ends at local now plus the chosen span; for example, index 3 gives now +
            // 4 hours, and only events beginning before that are kept.
            DateTime filterDate = DateTime.Now;

            // Generate filter date
            switch (historyTimeFilter)
            {
                case 1:
                    filterDate = filterDate.AddHours(1);
                    break;
                case 2:
                    filterDate = filterDate.AddHours(2);
                    break;
                case 3:
                    filterDate = filterDate.AddHours(4);
                    break;
                case 4:
                    filterDate = filterDate.AddHours(6);
                    break;
                case 5:
                    filterDate = filterDate.AddHours(12);
                    break;
                case 6:
                    filterDate = filterDate.AddDays(1);
                    break;
                case 7:
                    filterDate = filterDate.AddDays(2);
                    break;
            }

            UpdateCalendarItem();

            // Do filter
            championships.Clear();
            foreach (var sport in sports.Values)
            {
                // The copy gives filtered championships a separate parent; Events is reassigned
                // only on the championship copy, so `sports` keeps every event.
                var filteredSport = (SportType)sport.Clone();
                if (historyTimeFilter > 0)
                {
                    // Only requested championships with at least one event before filterDate are
                    // kept.
                    var champsWithEvents = sport.Championships.Values.Where(ch => championshipIds.Contains(ch.Id) && ch.Events.Values.Where(se => se.BeginTime < filterDate).Count() > 0).ToDictionary(ch => ch.Id);
                    foreach (var champ in champsWithEvents.Values)
                    {
                        var filteredChampionship = (Championship)champ.Clone();
                        filteredChampionship.Parent = filteredSport;
                        // Leave only events with begin date less than filter date
                        filteredChampionship.Events = champ.Events.Values.Where(se => se.BeginTime < filterDate).ToDictionary(a => a.Id);
                        if (filteredChampionship.Events.Count > 0)
                        {
                            championships.Add(filteredChampionship.Id, filteredChampionship);
                        }
                    }
                }
                else
                {
                    // With no time filter, the championship objects from `sports` are shown
                    // unchanged.
                    foreach (var champ in sport.Championships.Where(ch => championshipIds.Contains(ch.Key)))
                    {
                        championships.Add(champ.Key, champ.Value);
                    }
                }
            }
            // The adapter is given championships, which OnEventSelected indexes as well.
            eventsListAdapter.SetData(championships);
            eventsListAdapter.NotifyDataSetChanged();

            // Groups whose id is not in collapsedGroups are expanded; the GroupExpand handler
            // leaves the list unchanged because the id is not in it.
            if (championships.Count > 0)
            {
                int groupPosition = 0;
                while (groupPosition < eventsListAdapter.GroupCount)
                {
                    if (!collapsedGroups.Contains(eventsListAdapter.GetGroupId(groupPosition)))
                    {
                        championshipsExpandableListView.ExpandGroup(groupPosition);
                    }
                    groupPosition++;
                }
            }

            // Three cases: something to show hides the hint; data held but nothing matching (ids
            // absent or all events filtered out) shows the move-to-history hint; no data at all
            // shows the generic empty hint.
            if (championships.Count >= 1)
            {
                HideHint();
            } 
            else if(sports.Count > 0)
            {
                ShowHint(Resource.String.events_list_empty_description_movetohistory);
            }
            else
            {
                ShowHint(Resource.String.events_list_empty_description);
            }
        }

        /// <summary>
        /// A colored icon signals an active time filter; this is called before the menu exists,
        /// hence the null check.
        /// </summary>
        void UpdateCalendarItem()
        {
            if (calendarMenuItem == null)
                return;
            if (historyTimeFilter > 0)
            {
                calendarMenuItem.SetIcon(Resource.Drawable.calendar_colored);
            }
            else
            {
                calendarMenuItem.SetIcon(Resource.Drawable.calendar_white);
            }
            
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.Events, container, false);
            long[] tmp = null;

            // Saved state takes precedence over the arguments; collapsed groups come only from
            // saved state, so a new instance starts with all groups expanded.
            if (savedInstanceState != null)
            {
                this.championshipIds = savedInstanceState.GetLongArray(CHAMPIONSHIP_IDS);
                tmp = savedInstanceState.GetLongArray(COLLAPSED_GROUPS);
            }
            else
            {
                this.championshipIds = Arguments.GetLongArray(CHAMPIONSHIP_IDS);
            }

            if (tmp != null)
            {
                collapsedGroups = tmp.ToList();
            }
            else
            {
                collapsedGroups = new List<long>();
            }

            // DoFilter later replaces the adapter's data with `championships`.
            eventsListAdapter = new OfflineBetsChampionshipsExpandableListAdapter(Activity, filteredChampionships);

            championshipsExpandableListView = view.FindViewById<ExpandableListView>(Resource.Id.expandableListView);
            championshipsExpandableListView.SetRecyclerListener(new ChampionshipsExpandableListAdapter.RecyclerListener());

            championshipsExpandableListView.ChildClick += OnEventSelected;

            // Taps on groups keep collapsedGroups in step by group id, so the state survives data
            // reloads that change group positions.
            championshipsExpandableListView.GroupCollapse += (object sender, ExpandableListView.GroupCollapseEventArgs e) => {
                long groupId = eventsListAdapter.GetGroupId(e.GroupPosition);
                if (collapsedGroups.Contains(groupId) == false)
                {
                    collapsedGroups.Add(groupId);
                }
            };
            championshipsExpandableListView.GroupExpand += (object sender, ExpandableListView.GroupExpandEventArgs e) => {
                long groupId = eventsListAdapter.GetGroupId(e.GroupPosition);
                if (collapsedGroups.Contains(groupId) == true)
                {
                    collapsedGroups.RemoveAll((l) => { return l == groupId;});
                }
            };
            championshipsExpandableListView.SetAdapter(eventsListAdapter);
            return view;
        }

        /// <summary>
        /// Click positions are mapped back with ElementAt on `championships` and its Events,
        /// matching the order the adapter was given; a failure such as an out-of-range position is
        /// only logged.
        /// </summary>
        void OnEventSelected(object sender, ExpandableListView.ChildClickEventArgs e)
        {
            try
            {
                var clickedChampionship = championships.ElementAt(e.GroupPosition);
                var championship = clickedChampionship.Value;
                var clickedEvent = championship.Events.ElementAt(e.ChildPosition);
                var evt = clickedEvent.Value;
                (Activity as IEventSelectionListener).EventSelected(evt);
            }
            catch (Exception ex)
            {
                LogAnalyticsException(ex);
            }
        }

        /// <summary>
        /// Read back in OnCreateView when the fragment is recreated.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutLongArray(CHAMPIONSHIP_IDS, championshipIds);
            outState.PutLongArray(COLLAPSED_GROUPS, collapsedGroups.ToArray());
        }

        public override async void OnResume()
        {
            base.OnResume();

            // Save Analytics data
            SetAnalyticsScreen("Events List");
            // The filter index is read from settings on every resume, defaulting to 0 (no limit).
            historyTimeFilter = (int)SettingsManager.localSettings.GetLong("DATE_FILTER_CODE", 0);

            // Subscribed here and removed in OnPause, so cart events reach only a resumed
            // fragment; the immediate call brings the badge up to date.
            HybridCartManager.CartChanged += OnCartChanged;
            OnCartChanged();

            // Data is reloaded when nothing is held, when no reply came yet or when the last reply is
            // older than CACHING_TIME (600 seconds); otherwise the held data is shown without a request.
            if (sports.Count < 1 ||
                (!fetchedTime.HasValue ||
                 fetchedTime.Value < DateTime.UtcNow.AddSeconds(-CACHING_TIME)))
            {
                // Cached data is shown only if it holds at least one requested championship; a
                // network fetch follows in every case.
                await LoadLocalEvents();
                if (sports.Count > 0)
                {
                    bool found = false;
                    foreach (var sport in sports.Values)
                    {
                        foreach (var championship in sport.Championships.Values)
                        {
                            if (championshipIds.Contains(championship.Id))
                            {
                                found = true;
                                break;
                            }
                        }
                        if (found)
                            break;
                    }
                    if (found)
                    {
                        OnEventsReceived(sports, null);
                    }
                }
                await refreshEvents();
            }
            else
            {
                OnEventsReceived(sports, null);
                // No request runs on this path, so the loading indicator is hidden directly.
                HideLoading();
            }
        }

        public override void OnPause()
        {
            base.OnPause();
            HybridCartManager.CartChanged -= OnCartChanged;
        }

        public override async void OnStop()
        {
            base.OnStop();
            // Data from a successful fetch is written when the fragment stops; the method is async
            // void, so the write is not awaited by the lifecycle.
            await PutCachedEvents();
        }

        private async Task LoadLocalEvents()
        {
            try
            {
                // A null result becomes an empty dictionary so Count checks stay valid; the
                // threshold passed is now minus CACHING_TIME.
                sports = await CachingManager.GetData<Dictionary<long, SportType>>(LiveScoreEvent.CACHING_EVENT_KEY, DateTime.UtcNow.AddSeconds(-CACHING_TIME)) ?? new Dictionary<long, SportType>();
            }
            catch (Exception ex)
            {
                sports = new Dictionary<long, SportType>();
                LogAnalyticsException(ex);
            }
            // Loaded data came from the cache, so it is not marked for writing back.
            lastUpdateTime = null;
        }

        private async Task PutCachedEvents()
        {
            try
            {
                if (lastUpdateTime.HasValue)
                {
                    // The fetch time, not the stop time, is stored as the cache timestamp, so
                    // cache age reflects when the data arrived.
                    await CachingManager.PutData(sports, LiveScoreEvent.CACHING_EVENT_KEY, lastUpdateTime.Value);
                }
                // Cleared so a later stop without a new fetch does not write again.
                lastUpdateTime = null;
            }
            catch (Exception ex)
            {
                LogAnalyticsException(ex);
            }
        }

        public override void OnAttach(Context context)
        {
            if (!(context is IFilterableByBeginDate))
            {
                throw new NotImplementedException("the Activity does not implement the IFilterableByBeginDate interface");
            }
            if (!(context is IEventSelectionListener))
            {
                throw new NotImplementedException("the Activity does not implement the IEventSelectionListener interface");
            }
            base.OnAttach(context);
        }

        void CartMenuItemOnClick(object sender, EventArgs eventArgs)
        {
            Activity.StartActivity(typeof(CartEditCheckout));
            Activity.OverridePendingTransition(Resource.Animation.right_slide_in, Resource.Animation.left_slide_out);
        }

        void OnCartChanged()
        {
            // Cart events can arrive while the fragment is not added or not attached; the view
            // update is posted to the UI thread because it touches views.
            if (!IsAdded)
                return;
            var activity = Activity;
            if (activity == null)
                return;
            activity.RunOnUiThread(() =>
            {
                if (cartMenuItem == null)
                    return;
                try
                {
                    var shoppingCheckoutButtonCount = (cartMenuItem.ActionView as RelativeLayout).FindViewById<TextView>(Resource.Id.cartItemsCount);
                    // With no cart or no items, the conditional access yields null and the count
                    // text is empty.
                    shoppingCheckoutButtonCount.Text = HybridCartManager.CurrentCart?.Items?.Count.ToString();
                    // A null count makes the comparison false, so the item is shown only for a
                    // non-empty cart and an authorized user.
                    cartMenuItem.SetVisible(HybridCartManager.CurrentCart?.Items?.Count > 0 && AuthorizationManager.IsAuthorized ? true : false);
                }
                catch (Exception ex)
                {
                    LogAnalyticsException(ex);
                }
            });
        }
    }
}
