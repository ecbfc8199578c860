/*
 * Hosts the championships step of the betting line. It reads the sport ids from the saved state,
 * or from the launching intent when there is none. On a single-pane layout it puts a
 * ChampionshipsFragment in place; a layout that shows the events pane itself is left to the
 * layout. A championship pick either replaces the events pane in place or starts
 * BetsEventsListScreen, and an event pick starts BetsEventValuesScreen with a serialized event.
 * The date filter opens as a separate fragment, and its callbacks store the choice and go back.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Core.BL;
using Core.BL.Managers;
using Core.Utils;
using Serializer = Core.Serializer;

namespace GUIAndroid.Screens
{
	[Activity(Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
	public class BetsChampionshipsScreen : CommonFragmentScreen, IFilterableByBeginDate,
		IChampionshipSelectionListener, IEventSelectionListener
	{
		/// <summary>
		/// Serves as the key for both the incoming intent extra and the saved-state bundle, so
		/// OnCreate can read the ids from whichever source exists.
		/// </summary>
		public static string EXTRA_SPORT_IDS = "SportIds";
		/// <summary>The tag of the championships fragment in the details pane of the two-pane line.</summary>
		public const string TAG_CHAMPIONSHIPS = "Championships";

		/// <summary>
		/// True when the layout contains a visible betsEventsListFragment view. It is set only in
		/// OnCreate, and only while the back stack is empty.
		/// </summary>
		bool _isTabletLayout;
		long[] _sportIds;

		#region CreateScreen

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			this.SetContentView(Resource.Layout.SlidingMenuBets);
			SetSlidingMenuView(Resource.Layout.EventFilterByBeginDate);
			this.CreateSlidingMenu(Resource.Drawable.bet_menu_selector);

			// A non-null bundle means the activity is being recreated, so the ids come from what
			// OnSaveInstanceState stored rather than from the intent.
			if (bundle != null)
			{
				_sportIds = bundle.GetLongArray(EXTRA_SPORT_IDS);
			}
			else
			{
				_sportIds = this.Intent.GetLongArrayExtra(EXTRA_SPORT_IDS);
			}

			// With entries on the back stack the fragment manager restores the screens itself, so
			// the initial fragment is added only on a fresh stack.
			if (this.SupportFragmentManager.BackStackEntryCount == 0)
			{
				View tabletFragment = this.FindViewById(Resource.Id.betsEventsListFragment);
				_isTabletLayout = (tabletFragment != null && tabletFragment.Visibility == ViewStates.Visible);

				// In the two-pane layout the panes are declared by the layout, so no championships
				// fragment is added here.
				if (_isTabletLayout)
					return;

				ChampionshipsFragment champFragment = null;
				if (this.SupportFragmentManager.Fragments != null)
				{
					// Reuses a ChampionshipsFragment that the manager already restored, which
					// avoids adding a second copy when the activity is recreated.
					champFragment = this.SupportFragmentManager.Fragments.FirstOrDefault(a => a is ChampionshipsFragment) as ChampionshipsFragment;
				}

				if (champFragment == null)
					champFragment = ChampionshipsFragment.NewInstance(_sportIds);

				this.SwitchScreens(champFragment, false, true);
			}
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			outState.PutLongArray(EXTRA_SPORT_IDS, _sportIds);
		}

		#endregion

		#region Filter

		void IFilterableByBeginDate.ShowFilterRequested(string[] filterItems, int selectedItem)
		{
			var fragment = FilterByBeginDateFragment.NewInstance(filterItems, selectedItem);

			TriggerAnalyticsEvent(GAService.GAEventCategory.DataFiltering, "[Фильтр] Показ фильтра по датам на стартовом меню");

			SwitchScreens(fragment, true, false);
		}

		void IFilterableByBeginDate.OnFilterChanged(int filterCode)
		{
			// Persists the chosen code under "DATE_FILTER_CODE" in local settings before
			// OnBackPressed leaves the filter fragment.
			SettingsManager.localSettings.PutValue("DATE_FILTER_CODE", filterCode).Commit();
			this.OnBackPressed();
		}

		void IFilterableByBeginDate.OnFilterCanceled()
		{
			this.OnBackPressed();
		}

		#endregion

		#region ChampionshipSelectionListener implementation

		void IChampionshipSelectionListener.ChampionshipSelected(long[] championships_ids)
		{
			if (_isTabletLayout)
			{
				// An empty selection leaves the events pane unchanged.
				if (championships_ids.Count() > 0)
				{
					var fragment = this.SupportFragmentManager.FindFragmentById(Resource.Id.betsEventsListFragment) as BetsEventsListFragment;
					fragment = BetsEventsListFragment.NewInstance(championships_ids);
					var transaction = this.SupportFragmentManager.BeginTransaction();
					transaction.Replace(Resource.Id.fragment_content, fragment);
					transaction.Commit();
				}
			}
			else
			{
				var intent = new Android.Content.Intent(this, typeof(BetsEventsListScreen));
				// The key "ChampionshipIds" must stay equal to
				// BetsEventsListScreen.EXTRA_CHAMPIONSHIPS, which is the key that screen reads.
				intent.PutExtra("ChampionshipIds", championships_ids);
				this.StartActivity(intent);
				this.OverridePendingTransition(Resource.Animation.slide_to_up, Resource.Animation.slide_to_down);
			}
		}

		#endregion

		#region EventSelectionListener implementation

		void IEventSelectionListener.EventSelected(SportEvent sportEvent)
		{
			var intent = new Android.Content.Intent(this, typeof(BetsEventValuesScreen));

			// Requires the event's Parent to be a Championship whose Parent is a SportType.
			// Otherwise an as-cast yields null and the next dereference throws.
			var sportCl = (sportEvent.Parent as Championship).Parent as SportType;
			var sport = sportCl.Clone() as SportType;
			var ch = (sportEvent.Parent as Championship).Clone() as Championship;
			var item = sportEvent.Clone() as SportEvent;

			// Links the three clones into a sport, championship and event chain, so the serialized
			// event clone points to cloned parents rather than to the originals.
			ch.Events.Add(item.Id, item);
			item.Parent = ch;
			ch.Parent = sport;
			sport.Championships.Add(ch.Id, ch);

			intent.PutExtra(BetsEventValuesScreen.EXTRA_EVENT, Serializer.BinarySerializeObject(item));
			this.StartActivity(intent);
			this.OverridePendingTransition(Resource.Animation.slide_to_up, Resource.Animation.slide_to_down);
		}

		#endregion

	}
}
