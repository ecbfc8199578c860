/*
 * Shows upcoming sport events grouped by calendar day in an expandable list, optionally narrowed
 * to chosen sport types. On the first resume with no data it loads a cached sport-type tree, shows
 * it at once, then fetches fresh events from BetsManager. The reply goes through OnEventsReceived,
 * which flattens sport types, championships and events into day groups and passes a filtered copy
 * to the adapter through RefreshEventsList. Fresh replies are time-stamped so OnStop writes them
 * back to the cache once. The filter and refresh menu items are locked and unlocked around each
 * fetch, and the filter survives recreation through the saved-instance bundle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Core.BL;
using static Core.BL.CommonForm;
using Core.BL.Managers;
using Core.DL;
using Core.Utils;
using Object = Java.Lang.Object;
using String = Java.Lang.String;
using Serializer = Core.Serializer;
// ReSharper disable AccessToStaticMemberViaDerivedType


namespace GUIAndroid.Screens {
    [Activity(Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden)]
    public class EventsListCalendarFragment : RefreshableFragment {
        /// <summary>
        /// In seconds; subtracted from the current UTC time to build the cutoff passed to the cache
        /// read.
        /// </summary>
        const long cacheValidityDuration = 5 * 60L; // 5 min
        /// <summary>
        /// Unfiltered master data, keyed by day, with each day's events sorted by begin time, then
        /// sport LocalOrder, then championship name; the adapter only ever receives a copy.
        /// </summary>
        private Dictionary<DateTime, List<SportEvent>> data;
        /// <summary>
        /// Selected sport-type ids, with null meaning no filter; SetFilter turns an empty array
        /// into null, so RefreshEventsList only needs a null check.
        /// </summary>
        private long[] filters;
        private long[] filtersKeys;
        /// <summary>
        /// The last loaded sport-type tree; it feeds the filter dialog and decides whether the
        /// filter item is enabled.
        /// </summary>
        private Dictionary<long, SportType> tempSportTypes;
        /// <summary>
        /// Non-null only while a fresh server reply is not yet cached; cleared after a cache write
        /// or a cache read.
        /// </summary>
        private DateTime? tempSportTypesTimeStamp;
        private IMenuItem filterMenuItem;
        CalendarEventsListAdapter adapter;
        ExpandableListView calendarList;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            HasOptionsMenu = true;
            var rootView = inflater.Inflate(Resource.Layout.calendar_events_layout, container, false);

            // Fields already set on this instance take precedence over the bundle values.
            if (savedInstanceState != null) {
                if (filters is null) 
                    filters = savedInstanceState.GetLongArray("filters");

                if (filtersKeys is null) 
                    filtersKeys = savedInstanceState.GetLongArray("filtersKeys");
            }
            // Existing data is kept across view recreation, so the new adapter shows it without
            // waiting for a fetch.
            if (data == null)
                data = new Dictionary<DateTime, List<SportEvent>>();
            adapter = new CalendarEventsListAdapter(Activity, data);
            adapter.EventClicked = OnEventClicked;
            calendarList = rootView.FindViewById<ExpandableListView>(Resource.Id.eventslist);
            calendarList.SetAdapter(adapter);
            return rootView;
        }
        protected void OnEventClicked(SportEvent Event) {
            var intent = new Intent(Activity, typeof(BetsEventValuesScreen));
    
            // The event travels as a binary-serialized extra, so the next screen works on its own
            // deserialized object.
            intent.PutExtra(BetsEventValuesScreen.EXTRA_EVENT, Serializer.BinarySerializeObject(Event));
            Activity.StartActivity(intent);
            Activity.OverridePendingTransition(Resource.Transition.pull_up_from_bottom, Resource.Transition.push_down_from_top);
        }
        public void SetFilter(long[] selectedIds) {
            if (selectedIds == null || selectedIds.Count() < 1)
                selectedIds = null;
            filters = selectedIds;
        }
        public void ApplyFilter(long[] selectedIds) {
            SetFilter(selectedIds);
            RefreshEventsList();

            // This relies on tempSportTypes being non-null, which holds once OnResume or
            // OnEventsReceived has run.
            if (null != filterMenuItem)
                filterMenuItem.SetEnabled(tempSportTypes.Count > 0);
        }
        public override void OnSaveInstanceState(Bundle outState) {
            base.OnSaveInstanceState(outState);
            outState.PutLongArray("filters", filters);
            outState.PutLongArray("filtersKeys", filtersKeys);
        }
        async Task SaveCachedEventsAsync() {
            try {
                // The write happens only for an unsaved fresh reply; clearing the stamp stops the
                // next OnStop from writing the same data again.
                if (tempSportTypesTimeStamp.HasValue) {
                    await CachingManager.PutData(tempSportTypes, Consts.EVENTS_CACHE_KEY, tempSportTypesTimeStamp.Value);
                    tempSportTypesTimeStamp = null;
                }
            }
            catch (Exception exception) {
                LogAnalyticsException(exception);
            }
        }
        async Task GetCachedEventsAsync() {
            try {
                // With the 300-second validity the cutoff is now minus five minutes, e.g. 12:00
                // UTC gives 11:55.
                var cached = await CachingManager.GetData<Dictionary<long, SportType>>(Consts.EVENTS_CACHE_KEY, DateTime.UtcNow.AddSeconds(-cacheValidityDuration));
                if (cached != null) {
                    tempSportTypes = cached;
                    var eventsList = new List<SportEvent>();
                    foreach (var sportType in tempSportTypes.Values) {
                        foreach (var championship in sportType.Championships.Values) {
                            foreach (var evnt in championship.Events.Values) {
                                eventsList.Add(evnt);
                            }
                        }
                    }
                    // Same grouping as OnEventsReceived: events at 18:00 and 09:00 on one day
                    // share a single date key, with 09:00 listed first.
                    data = eventsList
                        .GroupBy(a => a.BeginTime.Date)
                        .OrderBy(a => a.Key)
                        .ToDictionary(
                        a => a.Key,
                        a => a.OrderBy(aa => aa.BeginTime).ThenBy(aa => (aa.Parent.Parent as SportType).LocalOrder).ThenBy(aa => aa.Parent.Name).ToList());
                    filtersKeys = tempSportTypes.Keys.ToArray();
                } else {
                    // On a cache miss both collections become empty rather than null, so the later
                    // Count checks in OnResume and LockFilterItem work.
                    data = new Dictionary<DateTime, List<SportEvent>>();
                    tempSportTypes = new Dictionary<long, SportType>();
                }
            }
            catch (Exception exception) {
                // On a read failure both collections are reset to empty before the exception is
                // logged.
                data = new Dictionary<DateTime, List<SportEvent>>();
                tempSportTypes = new Dictionary<long, SportType>();
                LogAnalyticsException(exception);
            }
            // Cached data is never stamped, so it is not written back on stop.
            tempSportTypesTimeStamp = null;
        }
        protected override async void HandleRefresh(object sender, EventArgs e) {
            // A fetch runs only when the refresher is not clickable; the spinner is cleared in
            // either case.
            if (!refresher.Clickable) {
                await RefreshEvents();
            }
            refresher.Refreshing = false;
        }
        public override async void OnStop() {
            base.OnStop();
            await SaveCachedEventsAsync();
        }
        public async Task RefreshEvents() {
            try {
                // When ClearAsyncOperations returns true, no new fetch is started.
                if (ClearAsyncOperations())
                    return;
                var cts = new CancellationTokenSource();
                var token = cts.Token;
                // The token source is tracked in the shared ctsList; it is removed here only if it
                // was not cancelled.
                ctsList.Add(cts);
                AdjustRefreshMenuItem();
                LockFilterItem(true);
                try {
                    ShowLoading();
                    var call = await BetsManager.GetFutureLiveEventsTaskAsync(token, true, DateTime.Now, LanguageMapper.CurrentLanguage);
                    // If the fragment was detached during the await, no UI is touched; the finally
                    // block then also skips the unlock.
                    if (Activity == null)
                        return;
                    HideLoading();
                    if (!token.IsCancellationRequested)
                        ctsList.Remove(cts);
                    AdjustRefreshMenuItem();
                    // A cancelled request's reply is dropped, so an outdated result never replaces
                    // the data.
                    if (!token.IsCancellationRequested)
                        OnEventsReceived(call.Reply, call.Error);
                    refresher.Refreshing = false;
                    // The refresh item stays locked for three seconds after a completed fetch; the
                    // finally block unlocks it even when the fetch throws.
                    LockRefreshItem(true);
                    LockFilterItem(false);
                    await Task.Delay(3000);
                } finally {
                    if (Activity != null)
                        LockRefreshItem(false);
                }
            } catch (Exception ex) {
                LogAnalyticsException(ex);
            }
        }
        protected void LockFilterItem(bool doLock) {
            if (null != filterMenuItem) {
                // Enabled only when not locked and at least one sport type is loaded.
                filterMenuItem.SetEnabled(!doLock && tempSportTypes.Count > 0);
            }
        }
        public void OnEventsReceived(Dictionary<long, SportType> res, CallError error) {
            if (Activity == null)
                return;
            // On error the error layout is shown with OnRefreshItemSelected as its retry, and the
            // current data and sport types stay as they were.
            if (error != null) {
                ((SlidingMenuActivity)Activity).ShowErrorDetails(Resource.Layout.content_error,error, OnRefreshItemSelected);
                return;
            }
            ((SlidingMenuActivity)Activity).HideErrorDetails();
            // The stamp marks this reply as unsaved, so OnStop will cache it.
            tempSportTypesTimeStamp = DateTime.UtcNow;
            data = new Dictionary<DateTime, List<SportEvent>>();
            tempSportTypes = res;
            var evenstList = res.Values
                                .SelectMany(a => a.Championships.Values)
                                .SelectMany(a => a.Events.Values)
                                .ToList();
            
            // The keys are recorded for the saved-instance bundle.
            filtersKeys = res.Keys.ToArray();

            data = evenstList
                    .GroupBy(a => a.BeginTime.Date)
                    .OrderBy(a => a.Key)
                    .ToDictionary(a => a.Key,
                                  a => a.OrderBy(aa => aa.BeginTime)
                                         .ThenBy(aa => (aa.Parent.Parent as SportType).LocalOrder)
                                         .ThenBy(aa => aa.Parent.Name).ToList());
            RefreshEventsList();
        }
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) {
            inflater.Inflate(Resource.Menu.event_list_menu_items, menu);

            filterMenuItem = menu.FindItem(Resource.Id.filter);
            refreshMenuItem = menu.FindItem(Resource.Id.refresh_item);

            // The icon shows whether a filter is active; RefreshEventsList updates it the same way
            // later.
            if (filters != null) {
                filterMenuItem.SetIcon(Resource.Drawable.iDropButtonActive_Arrow);
            } else
                filterMenuItem.SetIcon(Resource.Drawable.iDropButton_Arrow);
            AdjustRefreshMenuItem();
            // While the navigation drawer is open, both menu items are hidden through these
            // callbacks.
            if (Activity != null) {
                (Activity as CommonFragmentScreen).DrawerOpened = HideMenuItem;
                (Activity as CommonFragmentScreen).DrawerClosed = ShowMenuItem;
            }
            base.OnCreateOptionsMenu(menu, inflater);
        }
        private void HideMenuItem() {
            refreshMenuItem.SetVisible(false);
            filterMenuItem.SetVisible(false);
        }
        private void ShowMenuItem() {
            refreshMenuItem.SetVisible(true);
            filterMenuItem.SetVisible(true);
        }
        public override bool OnOptionsItemSelected(IMenuItem item) {
            var id = item.ItemId;

            if (id == Resource.Id.filter) {
                // The filter dialog opens only when sport types are loaded; the click is consumed
                // either way.
                if (this.tempSportTypes != null && this.tempSportTypes.Count > 0)
                ((IFilterableBySportTypes)Activity).ShowFilterRequested(this.tempSportTypes.Values.ToArray(), filters);
                return true;
            }

            if (id == Resource.Id.refresh_item) {
                // The refresh is started through RunOnUiThread.
                Activity.RunOnUiThread(() => { OnRefreshItemSelected(); });
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
        async void OnRefreshItemSelected() {
            await RefreshEvents();
        }
        private void RefreshEventsList() {
            Dictionary<DateTime, List<SportEvent>> filtered = new Dictionary<DateTime, List<SportEvent>>();

            // Only matching events are kept, and a day is kept only if it has at least one match.
            // Example: with filters {5}, a day with events in sports 5 and 7 keeps only the
            // sport-5 event, and a day with only sport-7 events disappears.
            if (null != filters) {
                foreach (var year in data) {
                    var retrieved = new List<SportEvent>();
                    foreach (var evnt in year.Value) {
                        if (Filter(evnt)) {
                            retrieved.Add(evnt);
                        }
                    }
                    if (retrieved.Count > 0)
                        filtered.Add(year.Key, retrieved);
                }
                filtered = filtered
                    .OrderBy(a => a.Key)
                    .ToDictionary(a => a.Key, a => a.Value);
                filterMenuItem.SetIcon(Resource.Drawable.iDropButtonActive_Arrow);
            } else {
                // A new dictionary is built so the adapter's copy is separate from data, although
                // the per-day lists are shared.
                filtered = data.ToDictionary(a => a.Key, a => a.Value);
                filterMenuItem.SetIcon(Resource.Drawable.iDropButton_Arrow);
            }
            adapter.SetData(filtered);
            adapter.NotifyDataSetChanged();

            // Expand the first group when no group is expanded yet
            bool noneExpanded = filtered.Count > 0;
            for(int i = 0; noneExpanded && i < filtered.Count; i++) {
                if(calendarList.IsGroupExpanded(i)) {
                    noneExpanded = false;
                    break;
                }
            }

            if (noneExpanded)
            {
                // Group 0 is the first day handed to the adapter; filtered.Count > 0 guarantees
                // that it exists.
                calendarList.ExpandGroup(0);
            }
        }

        private bool Filter(SportEvent a) {
            // The sport id comes from the event's grandparent (event, then championship, then
            // sport type).
            var parentSportID = a.Parent.Parent.Id;

            return filters.Contains(parentSportID);
        }
        public async override void OnResume() {
            base.OnResume();
            
            SetAnalyticsScreen("/Virtual/Android/Events/Today");
            // When no data is held yet, the cache is shown first if it has sport types, then fresh
            // data is fetched. Otherwise the in-memory data is only redrawn and no fetch happens.
            if (data.Count < 1) {
                await GetCachedEventsAsync();
                if (tempSportTypes.Count > 0)
                    RefreshEventsList();
                await RefreshEvents();
            } else {
                RefreshEventsList();
                HideLoading();
            }
            // Unlocks the filter item after loading; it stays disabled while no sport types are
            // loaded.
            LockFilterItem(false);
        }
    }
}
