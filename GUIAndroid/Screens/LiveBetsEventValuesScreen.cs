/*
 * Shows the bet values of one live sport event, which arrives serialized in the intent under
 * EXRTA_EVENT and is passed to a hosted LiveBetsEventValuesFragment. The activity also hosts
 * bet-type filtering: ShowFilterRequested opens a FilterByBetTypeFragment and logs an analytics
 * event. Both apply and cancel go back via OnBackPressed, and apply first stores the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Core.BL;
using Core.Utils;
using Serializer = Core.Serializer;

namespace GUIAndroid.Screens
{
    [Activity(Label = "", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class LiveBetsEventValuesScreen : CommonFragmentScreen, IFilterableByBetTypes
    {
        private SportEvent _sportEvent;
        public const string EXRTA_EVENT = "EVENT";
        public long[] selectedVisualGroups = null;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.fragment_container);
            SetSlidingMenuView(Resource.Layout.sliding_menu_handle);
            CreateSlidingMenu(Resource.Id.sliding_menu);
            try
            {
                // If the extra is missing or cannot be deserialized, the exception is logged and
                // the activity closes, since nothing can be shown without the event.
                _sportEvent = Serializer.BinaryDeserializeObject<SportEvent>(this.Intent.GetByteArrayExtra(EXRTA_EVENT));
            }
            catch (Exception exc)
            {
                LogAnalyticsException(exc);
                this.Finish();
                return;
            }
            // A non-empty back stack means fragments were already restored on recreation, so
            // nothing new is added.
            if (this.SupportFragmentManager.BackStackEntryCount != 0)
                return;
            LiveBetsEventValuesFragment fragment = null;
            // Reuse a restored fragment rather than stacking a duplicate.
            if (this.SupportFragmentManager.Fragments != null)
                fragment = this.SupportFragmentManager.Fragments.FirstOrDefault(a => a is LiveBetsEventValuesFragment) as LiveBetsEventValuesFragment;
            if (fragment == null)
                fragment = LiveBetsEventValuesFragment.NewInstance(_sportEvent);
            SwitchScreens(fragment, false);
        }

        void IFilterableByBetTypes.ShowFilterRequested(Dictionary<VisualGroup, long> vGroups, long[] selectedItems)
        {
            FilterByBetTypeFragment dialog = FilterByBetTypeFragment.NewInstance(vGroups, selectedItems);
            SwitchScreens(dialog, true, false);
            TriggerAnalyticsEvent(GAService.GAEventCategory.DataFiltering, i.a(8146));
        }

        void IFilterableByBetTypes.OnFilterChanged(long[] selected)
        {
            // Saved before OnBackPressed dismisses the filter screen.
            selectedVisualGroups = selected;
            OnBackPressed();
        }

        void IFilterableByBetTypes.OnFilterCanceled()
        {
            OnBackPressed();
        }
    }
}
