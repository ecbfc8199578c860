/*
 * Shows the events of a set of championships. The ids come from the saved state or the
 * "ChampionshipIds" intent extra and go to a BetsEventsListFragment, which is reused if the
 * fragment manager already holds one. The date filter opens as its own fragment, stores its code
 * in local settings and goes back. A picked event is cloned together with its championship and
 * sport, and the result is sent serialized to BetsEventValuesScreen.
 */
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Exceptions;

using Core.BL;
using Core.BL.Managers;
using Core.Utils;
using Serializer = Core.Serializer;

namespace GUIAndroid.Screens
{
	[Activity(Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
	public class BetsEventsListScreen : CommonFragmentScreen, IFilterableByBeginDate
		,IEventSelectionListener
	{
		/// <summary>
		/// Serves as the key for both the intent extra and the saved bundle;
		/// BetsChampionshipsScreen sends the ids under this same string.
		/// </summary>
		public const string EXTRA_CHAMPIONSHIPS = "ChampionshipIds";
		long[] _champIds;


		#region CreateSreen

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			this.SetContentView(Resource.Layout.SlidingMenuBets);
			SetSlidingMenuView(Resource.Layout.EventFilterByBeginDate);
			CreateSlidingMenu(Resource.Drawable.bet_menu_selector);

			// A non-null bundle means recreation, so the ids saved by OnSaveInstanceState take
			// precedence over the intent.
			if (bundle != null)
			{
				_champIds = bundle.GetLongArray(EXTRA_CHAMPIONSHIPS);			
			}
			else
			{
				_champIds = this.Intent.GetLongArrayExtra(EXTRA_CHAMPIONSHIPS);
			}

			// The initial fragment is set up only on a fresh back stack; otherwise the restored
			// screens stay as they are.
			if (this.SupportFragmentManager.BackStackEntryCount == 0)
			{
				BetsEventsListFragment eventsFragment = null;
				if (this.SupportFragmentManager.Fragments != null)
				{
					eventsFragment = this.SupportFragmentManager.Fragments.FirstOrDefault(a => a is BetsEventsListFragment) as BetsEventsListFragment;
				}

				if (eventsFragment == null)
					eventsFragment = BetsEventsListFragment.NewInstance(_champIds);

				this.SwitchScreens(eventsFragment, false, true);
			}
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			outState.PutLongArray(EXTRA_CHAMPIONSHIPS, _champIds);
		}

		#endregion

		#region Filter

		void IFilterableByBeginDate.ShowFilterRequested(string[] filterItems, int selectedItem)
		{
			var fragment = FilterByBeginDateFragment.NewInstance(filterItems, selectedItem);

			TriggerAnalyticsEvent(GAService.GAEventCategory.DataFiltering, "[Фильтр] Показ фильтра по датам на V меню");

			SwitchScreens(fragment, true, false);
		}

		void IFilterableByBeginDate.OnFilterChanged(int filterCode)
		{
			// Stores the code under the same "DATE_FILTER_CODE" key that BetsChampionshipsScreen
			// uses, so both screens share one date filter setting.
			SettingsManager.localSettings.PutValue("DATE_FILTER_CODE", filterCode).Commit();
			this.OnBackPressed();
		}

		void IFilterableByBeginDate.OnFilterCanceled()
		{
			this.OnBackPressed();
		}

		#endregion

		#region EventSelectionListener

		void IEventSelectionListener.EventSelected(SportEvent sportEvent)
		{
			var intent = new Android.Content.Intent(this, typeof(BetsEventValuesScreen));

			// Requires the event's Parent to be a Championship whose Parent is a SportType, or the
			// casts yield null and the calls below throw.
			var champ = sportEvent.Parent as Championship;
			var sport = (champ.Parent as SportType).Clone() as SportType;
			var ch = champ.Clone() as Championship;
			var item = sportEvent.Clone() as SportEvent;

			// Builds the same cloned chain as BetsChampionshipsScreen in a different order, and
			// the resulting links are identical.
			sport.Championships.Add(ch.Id, ch);
			ch.Parent = sport;
			ch.Events.Add(item.Id, item);
			item.Parent = ch;

			intent.PutExtra(BetsEventValuesScreen.EXTRA_EVENT, Serializer.BinarySerializeObject(item));
			this.StartActivity(intent);
			this.OverridePendingTransition(Resource.Animation.slide_to_up, Resource.Animation.slide_to_down);
		}

		#endregion

	}
}
