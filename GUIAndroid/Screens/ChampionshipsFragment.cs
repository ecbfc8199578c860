/*
 * Shows championships grouped by sport in an expandable list, filters them with short-term and
 * long-term toggles and a period setting, and hands the ids the user picks to the host activity.
 * On the first resume it fills `sports` from a cache no older than 600 seconds, then fetches fresh
 * data through BetsManager. Both paths go through OnChampionshipsReceived, which keeps only the
 * requested sports, updates the counters and default toggles, and then calls RefreshSportTypesList
 * to build filtered copies for the adapter. Collapsed group ids, checked ids and toggle states
 * live in fields and are saved to the instance state bundle. The cart button follows
 * HybridCartManager.CartChanged, which is subscribed in OnResume and removed in OnStop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Core.BL;
using Core.BL.HybridCart;
using Core.BL.Managers;
using Core.DL;
using Java.Lang;
using Java.Text;
using Java.Util;
using SQLite;

namespace GUIAndroid.Screens
{
	public class ChampionshipsFragment : RefreshableFragment
	{
		private const string sport_ids_args = "SPORT_IDS";
		private const string collapsed_groups = "COLLAPSED_GROUPS";
		private const string selected_champs = "SELECTED_CHAMPS";
		private const string long_filter_pressed = "LONG_FILTER_PRESSED";
		/// <summary>
		/// Key into SettingsManager.localSettings holding the period filter index, not a bundle
		/// key.
		/// </summary>
		private const string period_filter_setting = "DATE_FILTER_CODE";
		private const string championships_cache_key = "CHAMPIONSHIPS";

		private Button btnAddTo;
		private ExpandableListView listChampionships;
		private ImageButton btnShortTerm;
		private ImageButton btnLongTerm;

		/// <summary>
		/// Becomes true once the user taps either toggle; while false, OnChampionshipsReceived
		/// chooses a default toggle.
		/// </summary>
		private bool filterPressed;
		/// <summary>
		/// Period index read from local settings; values 1 to 7 limit by time, and any other value
		/// means no date limit.
		/// </summary>
		private int periodFilter;
		private long[] selectedChampionships;
		/// <summary>
		/// A cached championship set older than this many seconds is not used.
		/// </summary>
		private const long cacheLifetimeSeconds = 600L;

		/// <summary>
		/// `sports` holds the full data keyed by sport id, while `filteredSports` holds the reduced
		/// copies that the adapter shows.
		/// </summary>
		private Dictionary<long, SportType> sports;
		private Dictionary<long, SportType> filteredSports;
		private DateTime? lastUpdate;

		private IMenuItem filterMenuItem;
		private IMenuItem selectAllMenuItem;
		private IMenuItem clearSelectionMenuItem;
		private IMenuItem expandAllMenuItem;
		private IMenuItem collapseAllMenuItem;
		private IMenuItem cartMenuItem;

		private SportTypesExpandableListAdapter adapter;
		/// <summary>
		/// Stores group ids rather than positions, so a sport keeps its collapsed state when
		/// filtering shifts group positions.
		/// </summary>
		private List<long> collapsedGroups;

		/// <summary>
		/// The empty collapsed-groups array matters because OnViewCreated calls ToList on it, and a
		/// missing array would come back null.
		/// </summary>
		public static ChampionshipsFragment NewInstance(long[] sportTypesId)
		{
			var fragment = new ChampionshipsFragment { Arguments = new Bundle() };
			fragment.Arguments.PutLongArray(sport_ids_args, sportTypesId);
            fragment.Arguments.PutLongArray(collapsed_groups, new long[0]);
            return fragment;
		}

		/// <summary>
		/// Never returns null: a missing argument yields an empty array.
		/// </summary>
		public long[] SportTypeIds
		{
		    get 
            {
		        long[] arguments = Arguments.GetLongArray(sport_ids_args);
                return (arguments == null ? new long[0] : arguments); 
		    }
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
            base.OnCreate(savedInstanceState);
			HasOptionsMenu = true;
			sports = new Dictionary<long, SportType>();
			filteredSports = new Dictionary<long, SportType>();
			collapsedGroups = new List<long>();
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);

			outState.PutLongArray("COLLAPSED_GROUPS", collapsedGroups.ToArray());
			// selectedChampionships is null until OnViewCreated runs, so it is written only when
			// it is set.
			if (selectedChampionships != null)
				outState.PutLongArray("SELECTED_CHAMPS", selectedChampionships);

			outState.PutBoolean("FULL_FILTER_PRESSED", filterPressed);
			outState.PutBoolean("SHORT_FILTER_PRESSED", btnShortTerm.Selected);
			outState.PutBoolean(long_filter_pressed, btnLongTerm.Selected);

			// OnViewCreated copies these ids back into Arguments, which is where SportTypeIds
			// reads them.
			outState.PutLongArray("SPORT_IDS", SportTypeIds);
		}

		/// <summary>
		/// Returns the ids of sports that contain at least one of the given championships. For
		/// example, with sport 1 holding championships 10 and 11 and sport 2 holding 20, the input
		/// [11] gives [1].
		/// </summary>
		public long[] GetSportIds(long[] championships_ids)
		{
			return sports.Values.Where(a => a.Championships.Values.Where(champr => championships_ids.Contains(champr.Id)).Count() > 0).Select(a => a.Id).ToArray();
		}

		public override void OnStop()
		{
			base.OnStop();
			// Unsubscribing in OnStop pairs with the subscription in OnResume, which first drops an
			// earlier one, as a resume can come without a stop.
			HybridCartManager.CartChanged -= handleCartChanged;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate(Resource.Layout.FragmentChampionships, container, false);
		}

		protected override async void HandleRefresh(object sender, EventArgs e)
		{
			// Reloads only when refresher.Clickable is false; the spinner is stopped either way.
			if (!refresher.Clickable)
				await refreshChampionships();

			refresher.Refreshing = false;
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			btnAddTo = view.FindViewById<Button>(Resource.Id.button_addTo);
			btnAddTo.Click += btnAdd_Click;

			listChampionships = view.FindViewById<ExpandableListView>(Resource.Id.listview_championships);
			listChampionships.ItemsCanFocus = false;

			// Collapse and expand events keep collapsedGroups in sync by group id, with no
			// duplicates.
			listChampionships.GroupCollapse += (sender, e) =>
			{
				long group_id = adapter.GetGroupId(e.GroupPosition);
				if (!collapsedGroups.Contains(group_id))
					collapsedGroups.Add(group_id);
			};

			listChampionships.GroupExpand += (sender, e) =>
			{
				long group_id = adapter.GetGroupId(e.GroupPosition);
				if (collapsedGroups.Contains(group_id))
					collapsedGroups.RemoveAll(a => a == group_id);
			};

			// A child tap sends that one championship straight to the host and ignores the checked
			// set.
			listChampionships.ChildClick += (sender, e) => { (Activity as IChampionshipSelectionListener).ChampionshipSelected(new long[] { e.Id }); };

            listChampionships.SetRecyclerListener(new SportTypesExpandableListAdapter.RecyclerListener());
			// The adapter starts empty and gets its data from SetData in RefreshSportTypesList;
			// the call below then hides the add button, because nothing is checked.
			adapter = new SportTypesExpandableListAdapter(Activity, new Dictionary<long, SportType>());
			adapter.ItemsSelectionChanged += OnItemSelectionChanged;
			listChampionships.SetAdapter(adapter);
			AdjustRefreshVisible();

			btnShortTerm = view.FindViewById<ImageButton>(Resource.Id.imageButton_shortTerm);
			btnLongTerm = view.FindViewById<ImageButton>(Resource.Id.imageButton_longTerm);

			// Restores state from the saved bundle first, then from Arguments, then from defaults.
			// NewInstance puts no boolean flags into Arguments, so those reads fall back to false.
			if (savedInstanceState != null)
			{
				filterPressed = savedInstanceState.GetBoolean("FULL_FILTER_PRESSED", false);
				btnShortTerm.Selected = savedInstanceState.GetBoolean("SHORT_FILTER_PRESSED", false);
				btnLongTerm.Selected = savedInstanceState.GetBoolean(long_filter_pressed, false);
			    collapsedGroups = savedInstanceState.GetLongArray("COLLAPSED_GROUPS").ToList();
				selectedChampionships = savedInstanceState.GetLongArray("SELECTED_CHAMPS");
			    // Puts the saved sport ids back into Arguments so SportTypeIds returns them after
			    // re-creation.
			    Arguments.PutLongArray("SPORT_IDS", savedInstanceState.GetLongArray("SPORT_IDS"));
			}
			else if (Arguments != null)
			{
				filterPressed = Arguments.GetBoolean("FULL_FILTER_PRESSED", false);
				btnShortTerm.Selected = Arguments.GetBoolean("SHORT_FILTER_PRESSED", false);
				btnLongTerm.Selected = Arguments.GetBoolean(long_filter_pressed, false);
				collapsedGroups = Arguments.GetLongArray("COLLAPSED_GROUPS").ToList();
			}
			else
			{
				filterPressed = false;
				btnShortTerm.Selected = false;
				btnLongTerm.Selected = false;
			}

			if (selectedChampionships == null)
				selectedChampionships = new long[0];

			var ordering_holder = view.FindViewById<LinearLayout>(Resource.Id.linearlayout_gr1);
			ordering_holder.Selected = btnShortTerm.Selected;
			// Each tap marks the filter as user-chosen, flips the holder and its button together,
			// and re-filters. Turning both toggles off leaves the list empty.
			ordering_holder.Click += (sender, e) => { filterPressed = true; (sender as LinearLayout).Selected = btnShortTerm.Selected = !(sender as LinearLayout).Selected; RefreshSportTypesList(); };

			var bets_type_holder = view.FindViewById<LinearLayout>(Resource.Id.linearlayout_gr2);
			bets_type_holder.Selected = btnLongTerm.Selected;
			bets_type_holder.Click += (sender, e) => { filterPressed = true; (sender as LinearLayout).Selected = btnLongTerm.Selected = !(sender as LinearLayout).Selected; RefreshSportTypesList(); };
		}

		public async override void OnResume()
		{
			base.OnResume();
			SetAnalyticsScreen("/sports_list");

			// Read on every resume, so a changed period setting applies when the fragment returns.
			periodFilter = (int)SettingsManager.localSettings.GetLong(period_filter_setting, 0L);
			// Removing the handler before adding it keeps repeated resumes from subscribing twice.
			HybridCartManager.CartChanged -= handleCartChanged;
			HybridCartManager.CartChanged += handleCartChanged;
			handleCartChanged();

			// With no data in memory, cached data is shown only if it covers every requested
			// sport. For example, requested [1,2] and cache keys {1,3} give an intersection of 1,
			// not 2, so the list waits for the fetch. A fetch always follows. Data already in
			// memory is redisplayed without a network call.
			if (sports.Count < 1)
			{
				await LoadCachedChampionships();

				if (sports.Count > 0 && SportTypeIds.Intersect(sports.Keys).Count() == SportTypeIds.Count())
					OnChampionshipsReceived(sports, null);

				await refreshChampionships();
			}
			else
			{
				OnChampionshipsReceived(sports, null);
				HideLoading();
			}
		}

		public async Task refreshChampionships()
		{
			try
			{
				// Keeps the current checked ids in selectedChampionships before the reload; an
				// empty check set leaves the previous value.
				long[] checked_ids = adapter.GetCheckedItemIds();
				if (checked_ids.Count() > 0)
					selectedChampionships = checked_ids;

				if (ClearAsyncOperations())
					return;

				if (SportTypeIds.Count() < 1)
				{
					HideLoading();
					return;
				}

				// The token source is registered in ctsList so it can be cancelled; it is removed
				// only when the call was not cancelled.
				var cts = new CancellationTokenSource();
				ctsList.Add(cts);
				CancellationToken token = cts.Token;
				AdjustRefreshMenuItem();

				try
				{
					ShowLoading();

					var result = await BetsManager.GetOfflineChampionshipsTaskAsync(token, SportTypeIds, LanguageMapper.CurrentLanguage);
					HideLoading();

					if (!token.IsCancellationRequested)
						ctsList.Remove(cts);

					// sports is replaced only on success. OnChampionshipsReceived still runs on
					// error when not cancelled, and it clears sports there.
					if (result.Error == null)
					{
						sports = result.Reply;
						lastUpdate = DateTime.UtcNow;
					}

					AdjustRefreshMenuItem();

					if (!token.IsCancellationRequested)
						OnChampionshipsReceived(result.Reply, result.Error);

					refresher.Refreshing = false;

					// Locks the refresh item for three seconds after each load. The finally block
					// unlocks it only while the fragment is still attached to an activity.
					LockRefreshItem(true);
					await Task.Delay(3000);
				}
				finally
				{
					if (Activity != null)
						LockRefreshItem(false);
				}
			}
			catch (System.Exception e)
			{
			    LogAnalyticsException(e);
			}
		}

		private void RefreshSportTypesList()
		{
			// Maps periodFilter to an upper time limit and a label key for the adapter. For
			// example, periodFilter 3 at 14:00 gives a limit of 18:00, so a championship whose
			// ClosestEvent is 17:30 stays.
			DateTime limit = DateTime.Now;

			switch (periodFilter)
			{
				case 1:
					limit = limit.AddHours(1);
					adapter.PeriodFilterKey = "PERIOD_1H";
					break;
				case 2:
					limit = limit.AddHours(2);
					adapter.PeriodFilterKey = "PERIOD_2H";
					break;
				case 3:
					limit = limit.AddHours(4);
					adapter.PeriodFilterKey = "PERIOD_4H";
					break;
				case 4:
					limit = limit.AddHours(6);
					adapter.PeriodFilterKey = "PERIOD_6H";
					break;
				case 5:
					limit = limit.AddHours(12);
					adapter.PeriodFilterKey = "PERIOD_12H";
					break;
				case 6:
					limit = limit.AddDays(1);
					adapter.PeriodFilterKey = "PERIOD_24H";
					break;
				case 7:
					limit = limit.AddDays(2);
					adapter.PeriodFilterKey = "PERIOD_48H";
					break;
				default:
					limit = DateTime.MaxValue;
					adapter.PeriodFilterKey = null;
					break;
			}

			AdjustClearSelectionButton();

			filteredSports.Clear();

			// With a period filter active, a championship without a ClosestEvent is dropped.
			Func<Championship, bool> f_date = a => a.ClosestEvent.HasValue && a.ClosestEvent.Value < limit;
			Func<Championship, bool> filter;

			// The toggles pick the championship kind: short only, long only, both, or none (which
			// matches nothing).
			if (btnShortTerm.Selected && !btnLongTerm.Selected)
				filter = a => !a.IsLongTerm;
			else if (!btnShortTerm.Selected && btnLongTerm.Selected)
				filter = a => a.IsLongTerm;
			else if (btnShortTerm.Selected && btnLongTerm.Selected)
				filter = a => true;
			else
				filter = a => false;

			foreach (SportType item in sports.Values)
			{
				var champrs_filtered = item.Championships.Values.Where(filter);

				if (champrs_filtered.Count() <= 0)
					continue;

				// The reduced championship dictionary is assigned to a clone, so the entry in
				// `sports` keeps its own dictionary reference.
				SportType item_clone = (SportType)item.Clone();

				if (periodFilter > 0)
					item_clone.Championships = champrs_filtered.Where(f_date).ToDictionary(st => st.Id);
				else
					item_clone.Championships = champrs_filtered.ToDictionary(st => st.Id);

				// A sport whose championships all fail the date filter is left out.
				if (item_clone.Championships.Count > 0)
					filteredSports.Add(item_clone.Id, item_clone);
			}

			adapter.SetData(filteredSports);
			adapter.NotifyDataSetChanged();

			// Groups are re-expanded after new data unless their id was collapsed, because
			// NotifyDataSetChanged can shift positions.
			for (int i = 0; i < adapter.GroupCount; i++)
				if (!collapsedGroups.Contains(adapter.GetGroupId(i)))
					listChampionships.ExpandGroup(i);

			// With no matches, the hint tells apart "data exists but is filtered out" from "no
			// data at all".
			if (filteredSports.Count < 1)
			{
				if (sports.Count > 0)
					ShowHint(Resource.String.Text_NoEvents);
				else
					ShowHint(Resource.String.Text_EmptyChampionships);
			}
			else
				HideHint();

			// Also reloads selectedChampionships from the adapter's checked items.
			AdjustRefreshVisible();
		}

		public void OnChampionshipsReceived(Dictionary<long, SportType> res, CallError error)
		{
			// sports is cleared first, so it stays empty if the fragment is detached or the call
			// failed.
			sports = new Dictionary<long, SportType>();

			if (Activity == null)
				return;

			if (error != null)
				(Activity as SlidingMenuActivity).ShowErrorDetails(Resource.String.Toast_Supernova, error, retryAfterError);
			else
			{
				(Activity as SlidingMenuActivity).HideErrorDetails();

				// Check keeps only the sports whose ids were requested through SportTypeIds.
				sports = res.Values.Where(Check).ToDictionary(st => st.Id);

				if (sports.Count > 0)
				{
					// These totals are counted over the unfiltered sports and feed the two counter
					// labels.
					long short_events = sports.Values.Sum(a => a.Championships.Values.Where(ch => !ch.IsLongTerm).Count());
					long long_events = sports.Values.Sum(a => a.Championships.Values.Where(ch => ch.IsLongTerm).Count());

					View.FindViewById<TextView>(Resource.Id.textview_shortTermCount).Text = short_events.ToString();
					View.FindViewById<TextView>(Resource.Id.textview_longTermCount).Text = long_events.ToString();

					// Until the user taps a toggle, short-term is switched on if any short events
					// exist, otherwise long-term. For example, 0 short and 5 long selects
					// long-term. Toggles are only switched on here, never off.
					if (!filterPressed)
					{
						if (short_events > 0)
						{
							var ordering_holder = View.FindViewById<LinearLayout>(Resource.Id.linearlayout_gr1);
							btnShortTerm.Selected = true;
							ordering_holder.Selected = btnShortTerm.Selected;
						}
						else if (long_events > 0)
						{
							var bets_type_holder = View.FindViewById<LinearLayout>(Resource.Id.linearlayout_gr2);
							btnLongTerm.Selected = true;
							bets_type_holder.Selected = btnLongTerm.Selected;
						}
					}
				}
			}

			// Runs on error too, so the list and the hint reflect the now empty sports.
			RefreshSportTypesList();
		}

		private void AdjustRefreshVisible()
		{
			// Keeps selectedChampionships in step with the adapter, then shows the add button only
			// while something is checked. The fade runs only on API 11 and up, but Visibility is
			// set on every version.
			selectedChampionships = adapter.GetCheckedItemIds();

			if ((int)Build.VERSION.SdkInt >= 11)
				btnAddTo.Animate().Alpha(selectedChampionships.Count() > 0 ? 1f : 0f).SetDuration(250).Start();

			btnAddTo.Visibility = selectedChampionships.Count() > 0 ? ViewStates.Visible : ViewStates.Gone;
		}

		private void AdjustClearSelectionButton()
		{
			if (filterMenuItem == null)
				return;

			// The icon shows whether a period filter is active.
			if (periodFilter > 0)
				filterMenuItem.SetIcon(Resource.Drawable.ic_action_select);
			else
				filterMenuItem.SetIcon(Resource.Drawable.ic_action_select_all);
		}

		private async Task LoadCachedChampionships()
		{
			try
			{
				// Passes a time 600 seconds before now as the cutoff. A missing entry or an
				// exception leaves an empty dictionary, so OnResume goes on to fetch.
				var cached = await CachingManager.GetData<Dictionary<long, SportType>>(championships_cache_key, DateTime.UtcNow.AddSeconds(-cacheLifetimeSeconds));
				if (cached != null)
					sports = cached;
				else
					sports = new Dictionary<long, SportType>();
			}
			catch (System.Exception e)
			{
				sports = new Dictionary<long, SportType>();
				LogAnalyticsException(e);
			}

			lastUpdate = null;
		}

		#region Menu handling
		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.TypesOptionsMenu, menu);

			filterMenuItem = menu.FindItem(Resource.Id.action_select);
			refreshMenuItem = menu.FindItem(Resource.Id.action_refresh);
			selectAllMenuItem = menu.FindItem(Resource.Id.action_select_all);
			clearSelectionMenuItem = menu.FindItem(Resource.Id.action_clear_selection);
			expandAllMenuItem = menu.FindItem(Resource.Id.action_no_expanded);
			collapseAllMenuItem = menu.FindItem(Resource.Id.action_first);
			cartMenuItem = menu.FindItem(Resource.Id.actionCart);
			// The cart uses a custom action view whose click opens the cart screen.
			cartMenuItem.SetActionView(Resource.Layout.CartActionButton);
			cartMenuItem.ActionView.FindViewById<ImageView>(Resource.Id.imageviewCart).SetImageResource(Resource.Drawable.ic_action_cart);
			cartMenuItem.ActionView.Click += openCart;

			// Called here because handleCartChanged returns early while cartMenuItem is still
			// null, which can happen when OnResume runs first.
			handleCartChanged();
			AdjustRefreshMenuItem();
			AdjustClearSelectionButton();

			base.OnCreateOptionsMenu(menu, inflater);
		}


		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.action_refresh:
					// Runs the reload on the UI thread, since it touches views.
					Activity.RunOnUiThread(refreshFromMenu);
					return true;

				case Resource.Id.action_select:
					ShowPeriodFilter();
					return true;

				// Select-all and clear both update the adapter, then the stored ids and the add
				// button.
				case Resource.Id.action_select_all:
					adapter.SelectAllItems();
					adapter.NotifyDataSetChanged();
					selectedChampionships = adapter.GetCheckedItemIds();
					AdjustRefreshVisible();
					return true;

				case Resource.Id.action_clear_selection:
					adapter.DeselectAllItems();
					adapter.NotifyDataSetChanged();
					selectedChampionships = adapter.GetCheckedItemIds();
					AdjustRefreshVisible();
					return true;

				case Resource.Id.action_no_expanded:
					// Expanding all empties collapsedGroups so later re-filters keep every group
					// open.
					collapsedGroups.Clear();
					for (int i = 0; i < adapter.GroupCount; i++)
						listChampionships.ExpandGroup(i);

					return true;

				case Resource.Id.action_first:
					// Collapsing all records every current group id, so the groups stay collapsed
					// after a re-filter.
					collapsedGroups.Clear();
					for (int i = 0; i < adapter.GroupCount; i++)
					{
						collapsedGroups.Add(adapter.GetGroupId(i));
						listChampionships.CollapseGroup(i);
					}

					return true;
			}

			return base.OnOptionsItemSelected(item);
		}

		private void ShowPeriodFilter()
		{
			(Activity as IFilterableByBeginDate).ShowFilterRequested(Resources.GetStringArray(Resource.Array.timefilter_champrs_entries), periodFilter);
		}

		private void btnAdd_Click(object sender, EventArgs e)
		{
			(Activity as IChampionshipSelectionListener).ChampionshipSelected(selectedChampionships);
		}

		private void OnItemSelectionChanged(object sender)
		{
			AdjustRefreshVisible();
		}

		private async void retryAfterError()
		{
			await refreshChampionships();
		}

		private async void refreshFromMenu()
		{
			await refreshChampionships();
		}

		// Вешаем проверку на то что фрагмент контейнер реализует интерфейс необходимый
		// для работы данного фрагмента
		public override void OnAttach(Android.Content.Context context)
		{
			base.OnAttach(context);
			if (!(context is IFilterableByBeginDate))
				throw new NotImplementedException("Container Activity must implement IFilterableByBeginDate interface");

			if (!(context is IChampionshipSelectionListener))
				throw new NotImplementedException("Container Activity must implement IChampionshipSelectionListener interface");
		}
		#endregion

#region Cart Handling
		void handleCartChanged()
		{
			// Does nothing before the menu exists or when the fragment is detached; otherwise the
			// update is posted to the UI thread.
			if (!IsAdded || cartMenuItem == null)
				return;

			Activity?.RunOnUiThread(() => UpdateCartButton());
		}

		void UpdateCartButton()
		{
			var counter = cartMenuItem.ActionView.FindViewById<TextView>(Resource.Id.cartItemsCount);
			// The count text becomes null when there is no cart or item list. The button is shown
			// only for a non-empty cart and an authorized user.
			counter.Text = HybridCartManager.CurrentCart?.Items?.Count.ToString();
			cartMenuItem.SetVisible((HybridCartManager.CurrentCart?.Items?.Count ?? 0) > 0 && AuthorizationManager.IsAuthorized);
		}

		void openCart(object sender, EventArgs e)
		{
			StartActivity(new Intent(Activity, typeof(CartEditCheckout)));
			// Uses the anim_hold and exit_to_top animations as the cart screen starts.
			Activity.OverridePendingTransition(Resource.Animation.anim_hold, Resource.Animation.exit_to_top);
		}

		private bool Check(SportType a)
		{
			// Filter for OnChampionshipsReceived: true when the sport id was requested in this
			// fragment's arguments.
			return SportTypeIds.Contains(a.Id);
		}
#endregion
	}
}
