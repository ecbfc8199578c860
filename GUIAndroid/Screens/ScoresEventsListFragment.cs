/*
 * Shows one day's scores as an expandable list of championships, and lets the user step between
 * days, filter by sport type, and collapse or expand groups. The date comes from saved state or
 * from Arguments as a binary-serialized DateTime. OnResume or a day change calls refreshScores,
 * which awaits ScoresManager.GetScoresTask and passes the result to OnScoresReceived. That method
 * rebuilds the championship map from the sport types and calls FilterEvents, which narrows the
 * list to the selected sport type ids and re-expands every group whose id is not in
 * collapsedGroups. The host activity must implement IFilterableByDate and IFilterableBySportTypes,
 * and is also cast to SlidingMenuActivity and CommonFragmentScreen for hints and drawer callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Core;
using Core.BL;
using Core.BL.Managers;
using Core.Utils;
using Core.DL;
using Java.Interop;
using Exception = System.Exception;

namespace GUIAndroid.Screens
{
    [Android.App.Activity(Label = "", ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class ScoresEventsListFragment : RefreshableFragment
    {
        /// <summary>
        /// Bundle key used in both Arguments and the saved-state bundle; its value is always a
        /// binary-serialized DateTime.
        /// </summary>
        private const string DATE = "score_date";

        /// <summary>
        /// When true, OnCreateView keeps the existing maps and OnResume skips the fetch if sport
        /// types are already loaded; OnResume sets it back to false afterwards.
        /// </summary>
        public bool DoNotRefetchData;
        private const long delayFilterEventScoresMscs = 300;

        private Dictionary<long, SportType> mapSportTypeIdSportType;
        /// <summary>
        /// Holds the current date after a successful load and is null after restoreDataFromTemp;
        /// resetRefreshOrdinals writes the cache only while it is non-null.
        /// </summary>
        private DateTime? errorDate;
        private Dictionary<long, Championship> mapChampionshipIdChampionship;
        /// <summary>
        /// Holds the championships actually shown; list group positions are mapped to championship
        /// ids by enumeration order over this dictionary.
        /// </summary>
        private Dictionary<long, Championship> mapFilteredChampionshipIdChampionship = new Dictionary<long, Championship>();
        private SportTypePayloadCompletedEventArgs toastSportEvents;
        /// <summary>
        /// Stores championship ids rather than group positions, so collapse state survives
        /// re-filtering that shifts positions.
        /// </summary>
        private List<long> collapsedGroups;
        OfflineChampionshipsExpandableListAdapter offlineChampionshipsExpandableListAdapter;
        private ExpandableListView offlineChampionshipsExpandableListView;
        private IMenuItem FilterMenuItem;
        private IMenuItem CollapseMenuItem;
        private IMenuItem ExpandMenuItem;

        /// <summary>
        /// Selected sport type ids; null means no filter and shows every championship (SetFilter
        /// turns an empty selection into null).
        /// </summary>
        private long[] filteredSportEvents;
        /// <summary>
        /// Ids of the sport types in the last result; set to an empty array after a failed load.
        /// </summary>
        private long[] sportEvents;
        private DateTime date;

        /// <summary>
        /// Puts the date into Arguments so that OnCreateView can read it when there is no saved
        /// state.
        /// </summary>
        public static ScoresEventsListFragment NewInstance(DateTime initialDate)
        {
            ScoresEventsListFragment fragment = new ScoresEventsListFragment { Arguments = new Bundle() };
            fragment.Arguments.PutByteArray(DATE, Serializer.BinarySerializeObject(initialDate));
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.ScoresEventsList, container, false);

            long[] collGroup;
            // Saved state takes precedence over Arguments; the filter is restored only if none is
            // set yet, so a filter set through SetFilter before the view exists is kept.
            if (savedInstanceState != null)
            {
                date = Serializer.BinaryDeserializeObject<DateTime>(savedInstanceState.GetByteArray(DATE));
                sportEvents = savedInstanceState.GetLongArray(Constants.SPORT_EVENTS_ARG_KEY);
                if (filteredSportEvents == null)
                    filteredSportEvents = savedInstanceState.GetLongArray(Constants.SPORT_EVENTS_FILTER_ARG_KEY);
                collGroup = savedInstanceState.GetLongArray(Constants.COLLAPSED_GROUPS_KEY);
            }
            else
            {
                date = Serializer.BinaryDeserializeObject<DateTime>(Arguments.GetByteArray(DATE));
                collGroup = Arguments.GetLongArray(Constants.COLLAPSED_GROUPS_KEY);
            }
            // GetLongArray yields null when the key was never stored, for example on first
            // creation, so start with no collapsed groups.
            if (collGroup == null)
            {
                collapsedGroups = new List<long>();
            }
            else
            {
                collapsedGroups = collGroup.ToList();
            }

            offlineChampionshipsExpandableListView = view.FindViewById<ExpandableListView>(Resource.Id.list);

            // Without DoNotRefetchData the maps are replaced so old results are not shown; the
            // null checks below cover a first creation with the flag set.
            if (!DoNotRefetchData)
            {
                mapSportTypeIdSportType = new Dictionary<long, SportType>();
                mapChampionshipIdChampionship = new Dictionary<long, Championship>();
                mapFilteredChampionshipIdChampionship = new Dictionary<long, Championship>();
            }
            if (mapSportTypeIdSportType == null)
                mapSportTypeIdSportType = new Dictionary<long, SportType>();
            if (mapChampionshipIdChampionship == null)
                mapChampionshipIdChampionship = new Dictionary<long, Championship>();
            if (mapFilteredChampionshipIdChampionship == null)
                mapFilteredChampionshipIdChampionship = new Dictionary<long, Championship>();
            // The adapter receives the current filtered map; FilterEvents later builds a new
            // dictionary and hands it over through SetData.
            offlineChampionshipsExpandableListAdapter = new OfflineChampionshipsExpandableListAdapter(Activity, mapFilteredChampionshipIdChampionship);
            offlineChampionshipsExpandableListView.SetAdapter(offlineChampionshipsExpandableListAdapter);

            toastSportEvents = new SportTypePayloadCompletedEventArgs(null, 0, null);

            offlineChampionshipsExpandableListView.GroupExpand += OnGroupExpand;
            view.FindViewById<Button>(Resource.Id.prevDayButton).Click += OnPrevDayButtonClicked;
            view.FindViewById<Button>(Resource.Id.nextDayButton).Click += OnNextDayButtonClicked;
            view.FindViewById<Button>(Resource.Id.buttonGo).Click += OnGoButtonClicked;
            offlineChampionshipsExpandableListView.GroupCollapse += OnGroupCollapse;

            offlineChampionshipsExpandableListView.SetRecyclerListener(new ChampionshipsExpandableListAdapter.RecyclerListener());

            HasOptionsMenu = true;
            return view;
        }

        /// <summary>
        /// Fetches only while the refresher is not clickable; the spinner is cleared in every case.
        /// </summary>
        protected override async void HandleRefresh(object sender, EventArgs e)
        {
            if (!refresher.Clickable)
            {
                await refreshScores();
            }
            refresher.Refreshing = false;
        }

        /// <summary>
        /// Opens date selection at the current date, with tomorrow as the upper bound, the same
        /// limit AdjustNextDayAvailability enforces.
        /// </summary>
        void OnGoButtonClicked(object sender, EventArgs e)
        {
            ((Activity as IFilterableByDate)).ShowFilterRequested(date, DateTime.Today.AddDays(1));
        }

        async void OnPrevDayButtonClicked(object sender, EventArgs e)
        {
            await getPrevDay();
        }

        async void OnNextDayButtonClicked(object sender, EventArgs e)
        {
            await getNextDay();
        }

        protected void OnGroupExpand(object sender, ExpandableListView.GroupExpandEventArgs e)
        {
            // Translates the group position to a championship id through ElementAt on the filtered
            // map, so this relies on the adapter listing groups in the same order.
            collapsedGroups.Remove(mapFilteredChampionshipIdChampionship.ElementAt(e.GroupPosition).Key);
        }

        protected void OnGroupCollapse(object sender, ExpandableListView.GroupCollapseEventArgs e)
        {
            collapsedGroups.Add(mapFilteredChampionshipIdChampionship.ElementAt(e.GroupPosition).Key);
        }

        /// <summary>
        /// Also writes to Arguments, so a fragment recreated without saved state opens on the
        /// chosen day.
        /// </summary>
        public void setDate(DateTime selectedDate)
        {
            date = selectedDate;
            Arguments.PutByteArray(DATE, Serializer.BinarySerializeObject(date));
        }

        /// <summary>
        /// Enabled only while date is before tomorrow: on today the button allows moving to
        /// tomorrow, and on tomorrow it is disabled.
        /// </summary>
        protected void AdjustNextDayAvailability()
        {
            Button nextDayButton = View.FindViewById<Button>(Resource.Id.nextDayButton);
            if (nextDayButton != null)
                nextDayButton.Enabled = date < DateTime.Today.AddDays(1);
        }

        /// <summary>
        /// dateChanged is computed before date is overwritten. Moving from day D to D+1 makes it
        /// true, so refreshScores clears the list and shows loading before fetching; it also clears
        /// when nothing has been loaded yet.
        /// </summary>
        private async Task getMatches(DateTime day)
        {
            try
            {
                bool dateChanged = date != day;
                date = day;
                // Assigning date again is harmless; the call is here to persist the new day into
                // Arguments.
                setDate(date);
                AdjustNextDayAvailability();
                OnSetDate();
                (Activity as SlidingMenuActivity).HideHint();

                // Any exception from the steps above, including a host that is not a
                // SlidingMenuActivity, ends up in the catch below and is only logged.
                await refreshScores(dateChanged || mapSportTypeIdSportType.Count < 1);
            }
            catch (Exception ex)
            {
                LogAnalyticsException(ex);
            }
        }

        protected async Task getNextDay()
        {
            await getMatches(date.AddDays(1));
        }

        protected async Task getPrevDay()
        {
            await getMatches(date.AddDays(-1));
        }

        private void OnSetDate()
        {
            if (View != null)
            {
                // Renders an abbreviated weekday, month and day number using the culture of the
                // device locale's language.
                View.FindViewById<Button>(Resource.Id.buttonGo).Text = date.ToString("ddd, MMM dd", System.Globalization.CultureInfo.CreateSpecificCulture(Resources.Configuration.Locale.Language));
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // The arrays may be null, for example when no filter is set; OnCreateView handles that
            // on restore.
            outState.PutByteArray(DATE, Serializer.BinarySerializeObject(date));
            outState.PutLongArray(Constants.SPORT_EVENTS_ARG_KEY, sportEvents);
            outState.PutLongArray(Constants.SPORT_EVENTS_FILTER_ARG_KEY, filteredSportEvents);

            if (collapsedGroups != null)
                outState.PutLongArray(Constants.COLLAPSED_GROUPS_KEY, collapsedGroups.ToArray());
        }

        public override async void OnResume()
        {
            base.OnResume();
            SetAnalyticsScreen("Scores_List");
            AdjustNextDayAvailability();
            OnSetDate();
            // Fetches when refetching is allowed or nothing is loaded, but clears the list first
            // only in the empty case; otherwise it reuses the loaded data and only re-filters.
            if (DoNotRefetchData == false || mapSportTypeIdSportType.Count < 1)
            {
                ShowLoading();
                await refreshScores(mapSportTypeIdSportType.Count < 1);
            }
            else
            {
                HideLoading();
                FilterEvents();
            }
            DoNotRefetchData = false;
        }

        public override void OnStop()
        {
            base.OnStop();
        }

        /// <summary>
        /// Persists the loaded sport types under "ScoresCache" for the current date, but only after
        /// a successful load; errors are logged.
        /// </summary>
        private async Task resetRefreshOrdinals()
        {
            try
            {
                if (errorDate != null)
                {
                    await CachingManager.PutPersistentData(mapSportTypeIdSportType, "ScoresCache", date);
                }
            }
            catch (Exception ex)
            {
                LogAnalyticsException(ex);
            }
        }

        /// <summary>
        /// Reads the cached sport types for the current date; a null result or an exception leaves
        /// an empty map. It then rebuilds sportEvents and adds every championship to
        /// mapChampionshipIdChampionship.
        /// </summary>
        private async Task restoreDataFromTemp()
        {
            try
            {
                mapSportTypeIdSportType = await CachingManager.GetPersistentData<Dictionary<long, SportType>>("ScoresCache", date)
                    ?? new Dictionary<long, SportType>();
            }
            catch (Exception ex)
            {
                mapSportTypeIdSportType = new Dictionary<long, SportType>();
                LogAnalyticsException(ex);
            }

            mapFilteredChampionshipIdChampionship = new Dictionary<long, Championship>();
            sportEvents = mapSportTypeIdSportType.Keys.ToArray();
            foreach (SportType sportType in mapSportTypeIdSportType.Values)
            {
                foreach (Championship championship in sportType.Championships.Values)
                {
                    mapChampionshipIdChampionship.Add(championship.Id, championship);
                }
            }
            // Clearing this blocks resetRefreshOrdinals from writing until the next successful
            // load sets it again.
            errorDate = null;
        }

        public async Task refreshScores(bool clearData = false)
        {
            // When ClearAsyncOperations returns true, no fetch is started.
            if (ClearAsyncOperations())
                return;

            var cts = new CancellationTokenSource();
            CancellationToken ct = cts.Token;
            // Registering the source in ctsList lets pending fetches be cancelled; it is removed
            // only if it was not cancelled.
            ctsList.Add(cts);
            try
            {
                AdjustRefreshMenuItem();
                // The filter item stays disabled during the fetch and is re-enabled only on the
                // success path below.
                LockFilterItem(true);

                try
                {
                    if (clearData)
                    {
                        ShowLoading();
                        offlineChampionshipsExpandableListAdapter.SetData(new Dictionary<long, Championship>());
                        offlineChampionshipsExpandableListAdapter.NotifyDataSetChanged();
                    }

                    ScoresManager.GetScoresCompletedEventArgs res = await ScoresManager.GetScoresTask(ct, date, 0, LanguageMapper.CurrentLanguage);
                    // A null Activity means the fragment was detached during the await, so the
                    // result is dropped.
                    if (Activity == null)
                        return;

                    if (!ct.IsCancellationRequested) ctsList.Remove(cts);

                    HideLoading();
                    AdjustRefreshMenuItem();

                    // A cancelled request's result is ignored even when it arrived.
                    if (!ct.IsCancellationRequested) OnScoresReceived(res.NewOrModifiedItems, res.Error);
                    refresher.Refreshing = false;
                    // The refresh item stays locked for three seconds after completion, then the
                    // finally block unlocks it if the fragment is still attached.
                    LockRefreshItem(true);

                    //end of asynch process - enable filter items again
                    LockFilterItem(false);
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
                LogAnalyticsException(ex);
            }
        }

        /// <summary>
        /// On error the championship map has already been cleared, so FilterEvents empties the
        /// list. An API error with code 1 shows "no matches"; any other error shows "unavailable"
        /// with a retry that calls refreshScores.
        /// </summary>
        public void OnScoresReceived(Dictionary<long, SportType> res, CallError error)
        {
            if (Activity == null)
                return;

            mapChampionshipIdChampionship.Clear();
            if (error != null)
            {
                FilterEvents();
                sportEvents = new long[0];
                if (error.ErrorType == CallError.ErrorTypes.API && error.Code == 1)
                {
                    (Activity as SlidingMenuActivity).ShowHint(Resource.String.NoMatchesFound);
                }
                else
                {
                    (Activity as SlidingMenuActivity).ShowHint(Resource.String.MatchesUnavailable);
                    (Activity as SlidingMenuActivity).ShowErrorDetails(Resource.String.MatchesUnavailable, error, async () => await refreshScores());
                }
                return;
            }

            // Marks a successful load, which allows resetRefreshOrdinals to cache it.
            errorDate = date;
            (Activity as SlidingMenuActivity).HideErrorDetails();
            (Activity as SlidingMenuActivity).HideHint();
            sportEvents = res.Keys.ToArray();
            // The result dictionary replaces the sport-type map by reference.
            mapSportTypeIdSportType = res;
            foreach (SportType sportType in res.Values)
            {
                foreach (Championship championship in sportType.Championships.Values)
                {
                    // Add throws if two sport types share a championship id; the exception reaches
                    // refreshScores, which logs it.
                    mapChampionshipIdChampionship.Add(championship.Id, championship);
                }
            }
            FilterEvents();
        }

        /// <summary>
        /// Example: with filter {2}, championship 10 under sport type 1 and championship 11 under
        /// sport type 2, only 11 is shown. With a null filter, every championship is copied.
        /// </summary>
        public void FilterEvents(bool showHint = true)
        {
            if (filteredSportEvents != null)
            {
                mapFilteredChampionshipIdChampionship = mapChampionshipIdChampionship.Where(a => filteredSportEvents.Contains(a.Value.Parent.Id)).ToDictionary(a => a.Key, a => a.Value);
            }
            else
            {
                mapFilteredChampionshipIdChampionship = mapChampionshipIdChampionship.ToDictionary(a => a.Key, a => a.Value);
            }

            UpdateFilterIcon();

            // With nothing to show, the hint says "no matches" if nothing loaded, or "all hidden"
            // if the filter removed everything.
            bool toast = mapFilteredChampionshipIdChampionship.Count == 0 && showHint;

            if (toast)
            {
                if (mapChampionshipIdChampionship.Count == 0)
                    (Activity as SlidingMenuActivity).ShowHint(Resource.String.NoMatchesFound);
                else
                    (Activity as SlidingMenuActivity).ShowHint(Resource.String.AllChampionshipsHiddenNotifyText);
            }
            else
            {
                (Activity as SlidingMenuActivity).HideHint();
            }

            offlineChampionshipsExpandableListAdapter.SetData(mapFilteredChampionshipIdChampionship);
            offlineChampionshipsExpandableListAdapter.NotifyDataSetChanged();

            // Re-expands each group whose championship id is not in collapsedGroups, so a user's
            // collapse choice persists across reloads.
            for (int i = 0; i < offlineChampionshipsExpandableListAdapter.GroupCount; i++)
            {
                if (collapsedGroups.Contains(mapFilteredChampionshipIdChampionship.ElementAt(i).Key))
                    continue;
                offlineChampionshipsExpandableListView.ExpandGroup(i);
            }
        }

        /// <summary>
        /// Empty selection becomes null, meaning no filter. The filtered map is cleared and the
        /// adapter notified; ApplyFilter then rebuilds it through FilterEvents.
        /// </summary>
        public void SetFilter(long[] selectedSportTypes)
        {
            if (selectedSportTypes != null && System.Linq.Enumerable.Count(selectedSportTypes) < 1)
                selectedSportTypes = null;

            filteredSportEvents = selectedSportTypes;

            mapFilteredChampionshipIdChampionship.Clear();

            if (offlineChampionshipsExpandableListAdapter != null)
            {
                offlineChampionshipsExpandableListAdapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Applies selected sport filters
        /// </summary>
        /// <param name="selectedSportTypes"></param>
        public void ApplyFilter(long[] selectedSportTypes)
        {
            // SetFilter must run first so that FilterEvents sees the new selection.
            SetFilter(selectedSportTypes);
            FilterEvents();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.filterItem:
                    IFilterableBySportTypes filterProcessor = Activity as IFilterableBySportTypes;
                    // Passes every loaded sport type and the current selection to the host's
                    // filter screen.
                    filterProcessor.ShowFilterRequested(mapSportTypeIdSportType.Values.ToArray(), filteredSportEvents);
                    return true;

                case Resource.Id.refreshItem:
                    // The refresh is posted to the UI thread because it touches views and menu
                    // items.
                    Activity.RunOnUiThread(async () => await refreshScores());
                    return true;

                case Resource.Id.collapseItem:
                    // Collapses every group currently in the adapter.
                    for (int i = 0; i < offlineChampionshipsExpandableListAdapter.GroupCount; i++)
                        offlineChampionshipsExpandableListView.CollapseGroup(i);
                    return true;

                // Expands every group currently in the adapter.
                case Resource.Id.expandItem:
                    for (int i = 0; i < offlineChampionshipsExpandableListAdapter.GroupCount; i++)
                        offlineChampionshipsExpandableListView.ExpandGroup(i);
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// The drawer callbacks hide refresh and filter while the drawer is open. Filter is enabled
        /// only once sport types are loaded, because the filter screen lists them.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.EventsListMenu, menu);
            (Activity as CommonFragmentScreen).DrawerClosed = AdjustMenuItems;
            (Activity as CommonFragmentScreen).DrawerOpened = HideMenuItems;
            IMenuItem item = menu.FindItem(Resource.Id.expandItem);
            ExpandMenuItem = item;
            CollapseMenuItem = menu.FindItem(Resource.Id.collapseItem);
            refreshMenuItem = menu.FindItem(Resource.Id.refreshItem);
            FilterMenuItem = menu.FindItem(Resource.Id.filterItem);
            UpdateFilterIcon();
            AdjustRefreshMenuItem();
            base.OnCreateOptionsMenu(menu, inflater);
            FilterMenuItem.SetEnabled(mapSportTypeIdSportType.Count > 0);
        }

        /// <summary>
        /// Locking always disables the item; unlocking enables it only if there are sport types to
        /// filter.
        /// </summary>
        protected void LockFilterItem(bool doLock)
        {
            if (FilterMenuItem != null)
                FilterMenuItem.SetEnabled(!doLock && mapSportTypeIdSportType.Count > 0);
        }

        /// <summary>
        /// Shows the "selected" icon whenever a filter is active, meaning filteredSportEvents is
        /// not null.
        /// </summary>
        private void UpdateFilterIcon()
        {
            if (FilterMenuItem == null)
                return;

            if (filteredSportEvents != null)
                FilterMenuItem.SetIcon(Resource.Drawable.ic_filter_selected);
            else
                FilterMenuItem.SetIcon(Resource.Drawable.ic_filter);
        }

        private void HideMenuItems()
        {
            refreshMenuItem.SetVisible(false);
            FilterMenuItem.SetVisible(false);
        }

        private void AdjustMenuItems()
        {
            refreshMenuItem.SetVisible(true);
            FilterMenuItem.SetVisible(true);
        }

        /// <summary>
        /// Rejects hosts lacking either interface, because the Go button and the filter menu cast
        /// Activity to them.
        /// </summary>
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            if (!(context is IFilterableByDate))
                throw new NotImplementedException(Resources.GetString(Resource.String.OnAttachException));
            if (!(context is IFilterableBySportTypes))
                throw new NotImplementedException(Resources.GetString(Resource.String.OnAttachException));
        }
    }
}
