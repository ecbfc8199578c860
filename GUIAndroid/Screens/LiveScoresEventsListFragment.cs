/*
 * Shows live scores as an expandable list with one group per championship, loading a cached
 * snapshot on resume and then polling the scores service on a countdown timer. refreshScores sends
 * the last HTTP modify date so the service can return only changes; receivedArgs merges them and
 * hands the accumulated sport types to OnScoresReceived. OnScoresReceived calls FilterEvents,
 * which flattens the sport types into visibleChampionships, applies the optional filter and
 * re-expands groups. The ids of groups the user collapsed, the filter and groupIndexes go into the
 * saved instance state, and on stop the sport types are written to the cache.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Preferences;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using Java.Lang;
using Exception = System.Exception;
using String = System.String;

namespace GUIAndroid.Screens
{
	[Activity(Label = "", ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
	public class LiveScoresEventsListFragment: AutoRefreshableFragment
	{
		/// <summary>
		/// Null means no filter. Contains compares these values with each championship's Parent.Id,
		/// not with the championship's own Id.
		/// </summary>
		private long[] selectedChampionshipIds;
		private Dictionary<long, SportType> sportTypes = new Dictionary<long, SportType>();
		private Dictionary<long, Championship> visibleChampionships = new Dictionary<long, Championship>();
		private const long autorefreshInterval = 300;
		/// <summary>
		/// Set only when a successful response has been applied; SaveSportTypes writes nothing
		/// while it is null.
		/// </summary>
		private DateTime? liveTypesServedTime;
		/// <summary>
		/// Persists across refreshes: holds the HttpModifyDate sent with each request and the
		/// merged result of every ApplyChanges call.
		/// </summary>
		private SportTypePayloadCompletedEventArgs receivedArgs;
		/// <summary>
		/// Ids of championships whose groups the user collapsed; FilterEvents expands every visible
		/// group not listed here.
		/// </summary>
		private List<long> collapsedGroupIds;
		private long[] groupIndexes;
		private LiveScoresExpandableListAdapter adapter;
		private ExpandableListView listView;
		private IMenuItem filterMenuItem;
		private IMenuItem expandAllMenuItem;
		private IMenuItem collapseAllMenuItem;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			HasOptionsMenu = true;

			return inflater.Inflate(Resource.Layout.EventsExpandableListFragment, container, false);
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			// A fresh start has no collapsed groups; after recreation the filter is restored only
			// if SetFilter has not already set it.
			if (savedInstanceState == null)
				collapsedGroupIds = new List<long>();
			else
			{
				if (selectedChampionshipIds == null)
					selectedChampionshipIds = savedInstanceState.GetLongArray("selectedChampionshipIds");
				groupIndexes = savedInstanceState.GetLongArray("groupIndexes");

				// This key is written by OnSaveInstanceState from collapsedGroupIds, so the
				// restored ids are collapsed ones.
				var expandedIds = savedInstanceState.GetLongArray("expandedGroupIds");
				if (expandedIds == null)
					collapsedGroupIds = new List<long>();
				else
					collapsedGroupIds = expandedIds.ToList();
			}

			listView = view.FindViewById<ExpandableListView>(Resource.Id.eventsListView);

			listView.GroupCollapse += OnGroupCollapse;
			listView.GroupExpand += OnGroupExpand;
			((SlidingMenuActivity) Activity).SetSupportProgress(autorefreshProgress);
			receivedArgs = new SportTypePayloadCompletedEventArgs(null, 0L, null);
			adapter = new LiveScoresExpandableListAdapter(Activity, visibleChampionships);
			// The preference is stored as a string and parsed as the number of timer ticks between
			// refreshes; a non-numeric value makes int.Parse throw.
			dataAutorefreshInterval = int.Parse(PreferenceManager.GetDefaultSharedPreferences(Context).GetString(Resources.GetString(Resource.String.settings_live_scores_autorefresh_key_interval), Resources.GetString(Resource.String.settings_live_scores_autorefresh_default_interval)));
			StartAutorefreshCountdown();

			listView.SetAdapter(adapter);
			listView.SetRecyclerListener(new ChampionshipsExpandableListAdapter.RecyclerListener());
		}

		protected override async void HandleRefresh(object sender, EventArgs e)
		{
			// A refresh is started only when refresher.Clickable is false; the spinner is reset
			// either way.
			if (!refresher.Clickable)
				await refreshScores();
			
			refresher.Refreshing = false;
		}

		/// <summary>
		/// Group positions are mapped to championship ids by enumeration order of
		/// visibleChampionships, the dictionary FilterEvents passes to the adapter.
		/// </summary>
		protected void OnGroupExpand(object sender, ExpandableListView.GroupExpandEventArgs e)
		{
			collapsedGroupIds.Remove(visibleChampionships.ElementAt(e.GroupPosition).Key);
		}
			
		protected void OnGroupCollapse(object sender, ExpandableListView.GroupCollapseEventArgs e)
		{
			collapsedGroupIds.Add(visibleChampionships.ElementAt(e.GroupPosition).Key);
		}
			
		protected override void OnAutorefresh(object sender, System.Timers.ElapsedEventArgs args)
		{
			// System.Timers events run on a pool thread, so the UI work is marshalled to the UI
			// thread.
			Activity.RunOnUiThread(OnAutorefreshCallback);
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);

			outState.PutLongArray("selectedChampionshipIds", selectedChampionshipIds);

			outState.PutLongArray("groupIndexes", groupIndexes);

			if (collapsedGroupIds != null)
				outState.PutLongArray("expandedGroupIds", collapsedGroupIds.ToArray());
		}

		public override async void OnResume()
		{
			base.OnResume();

			SetAnalyticsScreen(nameof(LiveScoresEventsListFragment));

			// Cached scores are shown first so the list is not empty while the network request
			// below runs.
			await LoadSportTypes();

			if (sportTypes.Count > 0)
				FilterEvents();

			ShowLoading();
			await refreshScores();
		}

		public override async void OnStop()
		{
			base.OnStop();

			await SaveSportTypes();
		}
			
		private async Task SaveSportTypes()
		{
			if (!liveTypesServedTime.HasValue)
				return;

			try
			{
				await CachingManager.PutData(sportTypes, "lastReceivedScores", liveTypesServedTime.Value);
			}
			catch (Exception e)
			{
				LogAnalyticsException(e);
			}
		}

		private async Task LoadSportTypes()
		{
			try
			{
				// The cutoff is 300 seconds before now; a null result is replaced by an empty
				// dictionary.
				sportTypes = await CachingManager.GetData<Dictionary<long, SportType>>("lastReceivedScores", DateTime.UtcNow.AddSeconds(-autorefreshInterval)) ?? new Dictionary<long, SportType>();
			}
			catch (Exception e)
			{
				sportTypes = new Dictionary<long, SportType>();
				LogAnalyticsException(e);
			}

			// Loaded data is not marked as served, so stopping before a fresh response does not
			// write it back.
			liveTypesServedTime = null;
		}

		public async Task refreshScores()
		{
			try
			{
				// Returns early when ClearAsyncOperations reports true.
				if (ClearAsyncOperations())
					return;

				var cts = new CancellationTokenSource();
				// The token source is kept in ctsList so the request can be cancelled from
				// elsewhere.
				ctsList.Add(cts);
				var token = cts.Token;
				StopAutorefreshCountdown();
				AdjustRefreshMenuItem();
				LockFilterItem(true);

				try
				{
					var receiveResult = await ScoresManager.GetLiveScoresTaskAsync(token, receivedArgs.HttpModifyDate, LanguageMapper.CurrentLanguage);

					// The fragment may have been detached during the await; the finally block also
					// checks Activity.
					if (Activity == null)
						return;

					HideLoading();

					if (!token.IsCancellationRequested)
						ctsList.Remove(cts);

					AdjustRefreshMenuItem();

					// A cancelled request only restarts the countdown; after an error the
					// countdown is not restarted.
					if (token.IsCancellationRequested)
						StartAutorefreshCountdown();
					else if (receiveResult.Error == null)
					{
						receivedArgs.HttpModifyDate = receiveResult.HttpModifyDate;

						// Unchanged responses skip ApplyChanges and the list rebuild, but the new
						// modify date is still kept.
						if (receiveResult.NewOrModifiedItems.Count + receiveResult.DeletedEventsIds.Count > 0)
						{
							await receivedArgs.ApplyChanges(receiveResult, null, false);
							OnScoresReceived(receivedArgs.NewOrModifiedItems, receiveResult.Error);
						}

						StartAutorefreshCountdown();
					}
					else
						OnScoresReceived(null, receiveResult.Error);

					refresher.Refreshing = false;
					LockRefreshItem(true);
					LockFilterItem(false);
					// The refresh item stays locked for three seconds after each completed request
					// before the finally block unlocks it.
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
			
		public void OnScoresReceived(Dictionary<long, SportType> res, CallError error)
		{
			if(Activity == null)
				return;

			// On error the data is dropped and liveTypesServedTime cleared, so an empty list is
			// shown and nothing is cached on stop.
			if(error != null)
			{
				sportTypes = new Dictionary<long, SportType>();
				liveTypesServedTime = null;

				((SlidingMenuActivity) Activity).ShowErrorDetails(Resource.String.connectionError, error, async () => await refreshScores());
				adapter.SetData(new Dictionary<long, Championship>());
				adapter.NotifyDataSetChanged();
				((SlidingMenuActivity)Activity).ShowHint(Resource.String.err_HoPuntata);

				return;
			}

			((SlidingMenuActivity) Activity).HideErrorDetails();
			groupIndexes = res.Keys.ToArray();
			// res is receivedArgs.NewOrModifiedItems, the full merged set rather than only this
			// response's changes.
			sportTypes = res;

			liveTypesServedTime = DateTime.UtcNow;

			FilterEvents();
		}

		private bool Contains(Championship championship)
		{
			return selectedChampionshipIds.Contains(championship.Parent.Id);
		}

		public void FilterEvents()
		{
			// ToDictionary throws if two championships in different sport types share an Id.
			visibleChampionships = selectedChampionshipIds != null ? sportTypes.Values.SelectMany(x => x.Championships.Values).Where(Contains).ToDictionary(x => x.Id) : sportTypes.Values.SelectMany(x => x.Championships.Values).ToDictionary(x => x.Id);

			AdjustFilterMenuItem();

			// Hint choice: championships visible hides it; data present but all filtered out shows
			// the empty-filter hint; no data at all shows the err_HoPuntata hint.
			if(visibleChampionships.Count > 0)
				((SlidingMenuActivity)Activity).HideHint();
			else if(sportTypes.Count > 0)
				((SlidingMenuActivity)Activity).ShowHint(Resource.String.emptyOptionalEventsSelectionFilter);
			else
				((SlidingMenuActivity)Activity).ShowHint(Resource.String.err_HoPuntata);

			adapter.SetData(visibleChampionships);
			adapter.NotifyDataSetChanged();

			// Groups are expanded again after each data change unless their championship id is in
			// collapsedGroupIds.
			for (var i = 0; i < adapter.GroupCount; i++)
			{
				if (!collapsedGroupIds.Contains(visibleChampionships.ElementAt(i).Key))
					listView.ExpandGroup(i);
			}
		}

		public void SetFilter(long[] selectedIds)
		{
			// An empty selection is normalized to null, meaning no filter.
			if (selectedIds != null)
				if (selectedIds.Count() < 1)
					selectedIds = null;

			selectedChampionshipIds = selectedIds;

			// Unlike ApplyFilter, this does not refilter; the list is emptied until FilterEvents
			// runs again.
			visibleChampionships.Clear();

			if (adapter == null) //filter choice is preserved. Data will come after filter dialog is closed.
				return;

			adapter.NotifyDataSetChanged();
		}

		public void ApplyFilter(long[] selectedIds)
		{
			if (selectedIds != null)
				if (selectedIds.Count() < 1)
					selectedIds = null;

			selectedChampionshipIds = selectedIds;

			FilterEvents();
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.eventsListFilter:
					{
						var activity = Activity as IFilterableBySportTypes;
						// The dialog receives all sport types, not only the visible ones, plus the
						// current selection.
						activity.ShowFilterRequested(sportTypes.Values.ToArray(), selectedChampionshipIds); 

						return true;
					}
				case Resource.Id.eventsListRefresh:
					{
						Activity.RunOnUiThread(async () => await refreshScores());

						return true;
					}
				case Resource.Id.collapseAll:
					for (int i = 0; i < adapter.GroupCount; i++)
					{
						listView.CollapseGroup(i);
					}

					return true;
				case Resource.Id.expandAll:
					for (int i = 0; i < adapter.GroupCount; i++)
					{
						listView.ExpandGroup(i);
					}

					return true;
				default:
					return base.OnOptionsItemSelected(item);
			}
		}
			
		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.events_expandable_list, menu);

			filterMenuItem = menu.FindItem(Resource.Id.eventsListFilter);
			// Stays disabled until LockFilterItem(false) runs with at least one sport type loaded.
			filterMenuItem.SetEnabled(false);
			refreshMenuItem = menu.FindItem(Resource.Id.eventsListRefresh);

			expandAllMenuItem = menu.FindItem(Resource.Id.expandAll);
			collapseAllMenuItem = menu.FindItem(Resource.Id.collapseAll);

			AdjustFilterMenuItem();

			AdjustRefreshMenuItem();

			((CommonFragmentScreen) Activity).DrawerOpened = DrawerOpened;
			((CommonFragmentScreen) Activity).DrawerClosed = DrawerClosed;

			base.OnCreateOptionsMenu(menu, inflater);
		}

		private async void OnAutorefreshCallback()
		{
			// One tick per timer event. Example: interval 60 and progress 30 give 10000*30/60 =
			// 5000, half of the 0–10000 progress scale.
			autorefreshProgress++;

			if (((SlidingMenuActivity) Activity) == null)
				return;

			((SlidingMenuActivity) Activity).SetSupportProgress(10000*autorefreshProgress/dataAutorefreshInterval);

			// Progress must exceed the interval, so a refresh fires on tick interval+1 and the
			// count restarts from zero.
			if (autorefreshProgress > dataAutorefreshInterval)
			{
				autorefreshProgress = 0;

				await refreshScores();
			}
		}
			
		protected void LockFilterItem(bool doLock)
		{
			if (filterMenuItem != null)
				filterMenuItem.SetEnabled(!doLock && sportTypes.Count > 0);
		}

		private void AdjustFilterMenuItem()
		{
			if (filterMenuItem == null)
				return;

			// The active icon shows that a championship filter is in effect.
			if (selectedChampionshipIds != null)
				filterMenuItem.SetIcon(Resource.Drawable.ic_filter_active);
			else
				filterMenuItem.SetIcon(Resource.Drawable.ic_filter);
		}

		private void DrawerOpened()
		{
			refreshMenuItem.SetVisible(false);
			filterMenuItem.SetVisible(false);
		}

		private void DrawerClosed()
		{
			refreshMenuItem.SetVisible(true);
			filterMenuItem.SetVisible(true);
		}

	}
}
