/*
 * Shows the bet values of one event. The event arrives as a serialized byte array, taken from the
 * saved state when present and otherwise from the launching intent, and is handed to a
 * BetsEventValuesFragment. Saving writes the event back to the bundle only when it fits. The
 * bet-type filter opens as a separate fragment and its choice is kept in selectedVisualGroups.
 * NavigateTo starts the live screen with the event serialized the same way.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;

using Core.BL;
using Core.BL.Managers;
using Core.Utils;
using Android.Exceptions;
using Serializer = Core.Serializer;

namespace GUIAndroid.Screens
{
	[Android.App.Activity(Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
	public class BetsEventValuesScreen : CommonFragmentScreen, IFilterableByBetTypes, INavigateToLiveEvent
	{
		public const string EXTRA_EVENT = "EVENT";

		SportEvent _event;
		/// <summary>
		/// Holds the last bet-type filter selection and stays null until OnFilterChanged runs.
		/// </summary>
		public long[] selectedVisualGroups = null;

		#region CreateScreen

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			this.SetContentView(Resource.Layout.SlidingMenuBetsEvent);
			SetSlidingMenuView(Resource.Layout.EventFilterByBeginDate);
			this.CreateSlidingMenu(Resource.Drawable.bet_menu_selector);

			try
			{
				// The key check is needed because OnSaveInstanceState may skip storing the event;
				// in that case the intent extra is read again.
				if (bundle != null && bundle.ContainsKey(EXTRA_EVENT))
				{
					_event = Serializer.BinaryDeserializeObject<SportEvent>(bundle.GetByteArray(EXTRA_EVENT));
				}
				else
				{
					_event = Serializer.BinaryDeserializeObject<SportEvent>(this.Intent.GetByteArrayExtra(EXTRA_EVENT));
				}
			}
			catch (Exception ex)
			{
				// A payload that cannot be deserialized is logged and the activity closes. The
				// return keeps the fragment setup from running without an event.
				LogAnalyticsException(ex);
				this.Finish();
				return;
			}

			if (this.SupportFragmentManager.BackStackEntryCount == 0)
			{
				BetsEventValuesFragment eventFragment = null;
				if (this.SupportFragmentManager.Fragments != null)
				{
					// Reuses a restored fragment so recreation does not add a duplicate.
					eventFragment = this.SupportFragmentManager.Fragments.FirstOrDefault(a => a is BetsEventValuesFragment) as BetsEventValuesFragment;
				}

				if (eventFragment == null)
					eventFragment = BetsEventValuesFragment.NewInstance(_event);
				
				this.SwitchScreens(eventFragment, false, true);
			}
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			if (_event != null)
			{
				try
				{
					var arr = Serializer.BinarySerializeObject(_event);
					// Oversized payloads are left out of the bundle, so a large event is restored
					// from the intent on the next OnCreate.
					if (arr.Length < AndroidUtils.MAX_BUNDLE_SIZE)
						outState.PutByteArray(EXTRA_EVENT, arr);
				}
				catch (Exception ex)
				{
					// Failures are only logged, so base.OnSaveInstanceState still runs.
					LogAnalyticsException(ex);
				}
			}

			base.OnSaveInstanceState(outState);
		}

		#endregion

		#region Filter
		void IFilterableByBetTypes.ShowFilterRequested(Dictionary<VisualGroup, long> vGroups, long[] selectedItems)
		{
			var fragment = FilterByBetTypeFragment.NewInstance(vGroups, selectedItems);

			TriggerAnalyticsEvent(GAService.GAEventCategory.DataFiltering, "[Фильтр] Показ фильтра по группам пари внутри события");

			SwitchScreens(fragment, true, false);
		}

		void IFilterableByBetTypes.OnFilterChanged(long[] selected)
		{
			// The choice is kept on the activity, and OnBackPressed then returns from the filter
			// fragment.
			selectedVisualGroups = selected;
			this.OnBackPressed();
		}

		void IFilterableByBetTypes.OnFilterCanceled()
		{
			this.OnBackPressed();
		}
		#endregion

		#region INavigateToLiveEvent implementation

		void INavigateToLiveEvent.NavigateTo(SportEvent sportEvent)
		{
			var intent = new Android.Content.Intent(this, typeof(LiveBetsEventValuesScreen));
			// Sends the event under the same "EVENT" key that this screen reads.
			intent.PutExtra(EXTRA_EVENT, Serializer.BinarySerializeObject(sportEvent));
			this.StartActivity(intent);
			this.OverridePendingTransition(Resource.Animation.slide_to_up, Resource.Animation.slide_to_down);
		}
		#endregion
	}
}
