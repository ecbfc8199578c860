/*
 * Shows a calendar list of live events and, on request, swaps in a screen where the user picks
 * which sport types to show. The filter fragment gets the available sport types and the checked
 * ids through its arguments bundle. It keeps both across state saves and reports the outcome to
 * its host activity through IFilterableBySportTypes. The activity applies a changed filter to the
 * list fragment registered under the "eventsListCalendar" tag and then goes back with
 * OnBackPressed; a cancel only goes back. The host must implement that interface, or attaching the
 * fragment throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Core;
using Core.BL;
using Core.Utils;
using Serializer = Core.Serializer;
using FragmentManager = Android.Support.V4.App.FragmentManager;


namespace GUIAndroid.Screens
{
    public class FilterBySportTypeFragment : Android.Support.V4.App.Fragment
    {
        protected const string EXTRA_ITEMS = "ITEMS";
        protected const string EXTRA_SELECTED = "SELECTED";

        ListView _sportTypesListView;
        SportTypesFilterAdapter _adapter;
        private Dictionary<long, SportType> _availableSportTypes;
        Button _okButton;
        Button _cancelButton;
        private IMenuItem resetFiltersMenuItem;
        private IMenuItem deselectAllMenuItem;

        public static FilterBySportTypeFragment NewInstance(SportType[] availableSportTypes, long[] checkedIds)
        {
            var fragment = new FilterBySportTypeFragment {Arguments = new Bundle()};

            // Sport types are cloned, sorted by Name and keyed by Id before being serialized into
            // the arguments, so two input items with the same Id make ToDictionary throw here.
            fragment.Arguments.PutByteArray(EXTRA_ITEMS,
                Serializer.BinarySerializeObject(availableSportTypes.Select(x => (SportType) x.Clone()).OrderBy(x => x.Name).ToDictionary(x => x.Id)));
            fragment.Arguments.PutLongArray(EXTRA_SELECTED, checkedIds);

            return fragment;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Saving the adapter's current checks, not the original arguments, lets a recreated
            // fragment show the choices the user made but had not yet confirmed.
            outState.PutByteArray(EXTRA_ITEMS, Serializer.BinarySerializeObject(_availableSportTypes));
            outState.PutLongArray(EXTRA_SELECTED, _adapter.GetCheckedItemIds());
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var rootView = base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.FilterBySportType, container, false);

            // Saved state wins over the arguments; the arguments are read only on the first
            // creation.
            if (savedInstanceState == null)
            {
                _availableSportTypes = Serializer.BinaryDeserializeObject<Dictionary<long, SportType>>(Arguments.GetByteArray(EXTRA_ITEMS));
            }
            else
            {
                _availableSportTypes = Serializer.BinaryDeserializeObject<Dictionary<long, SportType>>(savedInstanceState.GetByteArray(EXTRA_ITEMS));
            }

            _adapter = new SportTypesFilterAdapter(Activity, _availableSportTypes);

            var checkedIds = savedInstanceState != null ? savedInstanceState.GetLongArray(EXTRA_SELECTED) : Arguments.GetLongArray(EXTRA_SELECTED);
            // If no id array was stored, the adapter keeps whatever checks it starts with.
            if (checkedIds != null)
            {
                _adapter.SetCheckedItemIds(checkedIds);
            }

            _sportTypesListView = view.FindViewById<ListView>(Resource.Id.SportTypesListView);
            // A row tap applies a filter of just that row's id, while OK sends every checked id;
            // both go through OnFilterChanged, which also leaves this screen. The casts rely on
            // the check in OnAttach.
            _sportTypesListView.ItemClick += (o, args) => ((IFilterableBySportTypes)Activity).OnFilterChanged(new[] { args.Id });
            _sportTypesListView.Adapter = _adapter;
            _okButton = view.FindViewById<Button>(Resource.Id.OkButton);
            _okButton.Click += (o, args) => ((IFilterableBySportTypes)Activity).OnFilterChanged(_adapter.GetCheckedItemIds());
            _cancelButton = view.FindViewById<Button>(Resource.Id.CancelButton);
            _cancelButton.Click += (o, args) => ((IFilterableBySportTypes)Activity).OnFilterCanceled();
            _sportTypesListView.SetRecyclerListener(new SportTypesFilterAdapter.RecyclerListener());
            // Without this flag Android would not call OnCreateOptionsMenu for this fragment.
            HasOptionsMenu = true;

            return view;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.SportTypesSelectionMenu, menu);
            resetFiltersMenuItem = menu.FindItem(Resource.Id.resetFiltersMenuItem);
            deselectAllMenuItem = menu.FindItem(Resource.Id.deselectAllMenuItem);
            // The two menu items are hidden while the sliding drawer is open and shown again when
            // it closes; these assignments replace whatever drawer handlers the activity held
            // before.
            if (Activity is CommonFragmentScreen activity)
            {
                activity.DrawerOpened = delegate
                {
                    resetFiltersMenuItem.SetVisible(false);
                    deselectAllMenuItem.SetVisible(false);
                };
                activity.DrawerClosed = delegate
                {
                    resetFiltersMenuItem.SetVisible(true);
                    deselectAllMenuItem.SetVisible(true);
                };
            }

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Reset checks every item and deselect-all clears every item. Both only redraw the
                // list, and nothing reaches the activity until OK or a row tap.
                case Resource.Id.resetFiltersMenuItem:
                    Logging.Log("Sport type filter: reset filters");
                    _adapter.SelectAllItems();
                    _adapter.NotifyDataSetChanged();
                    return true;

                case Resource.Id.deselectAllMenuItem:
                    Logging.Log("Sport type filter: deselect all");
                    _adapter.DeselectAllItems();
                    _adapter.NotifyDataSetChanged();
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            // Failing here, at attach time, keeps the later casts of Activity in the click
            // handlers from failing at the moment of a tap.
            if (!(context is IFilterableBySportTypes))
            {
                throw new NotImplementedException("Parent activity must implement IFilterableBySportTypes");
            }
        }
    }

    /// <summary>
    /// Keyboard, orientation and screen-size changes are handled without recreating the activity,
    /// so OnCreate does not rerun for them.
    /// </summary>
    [Activity(Label = "", ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class LiveEventsCalendarScreen : CommonFragmentScreen, IFilterableBySportTypes
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.Scrollable_Empty_Layout);
            CreateSlidingMenu(Resource.Drawable.actionbar_calendar);

            SetSlidingMenuView(Resource.Layout.CalendarMenu);

            // The list fragment is set up only when the back stack is empty. A fragment already
            // held under the "eventsListCalendar" tag is reused, and a new one is created only if
            // none is found.
            if (SupportFragmentManager.BackStackEntryCount == 0)
            {
                EventsListCalendarFragment eventsListCalendar = null;
                eventsListCalendar = SupportFragmentManager.FindFragmentByTag("eventsListCalendar") as EventsListCalendarFragment;

                if (eventsListCalendar == null)
                    eventsListCalendar = new EventsListCalendarFragment();

                SwitchScreens(eventsListCalendar, false, true, "eventsListCalendar");
            }
        }

        void IFilterableBySportTypes.ShowFilterRequested(SportType[] availableSportTypes, long[] selectedIds)
        {
            // The filter fragment is added with no tag. OnFilterChanged later finds only the list
            // fragment, by its tag.
            FilterBySportTypeFragment fragment = FilterBySportTypeFragment.NewInstance(availableSportTypes, selectedIds);
            SwitchScreens(fragment, true, false, null);
            TriggerAnalyticsEvent(GAService.GAEventCategory.DataFiltering, "ShowFilterRequested");
        }

        void IFilterableBySportTypes.OnFilterChanged(long[] selected)
        {
            // This is the same tag OnCreate registers. If no list fragment is found, the selection
            // is dropped, but the screen still goes back.
            EventsListCalendarFragment eventsListCalendar = this.SupportFragmentManager.FindFragmentByTag("eventsListCalendar") as EventsListCalendarFragment;
            if (eventsListCalendar != null)
            {
                eventsListCalendar.SetFilter(selected);
            }
            // Going back removes the filter fragment and returns to the events list.
            OnBackPressed();
        }

        void IFilterableBySportTypes.OnFilterCanceled()
        {
            OnBackPressed();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // The activity's own menu items are inflated before the base class handles the menu.
            MenuInflater.Inflate(Resource.Menu.LiveEventsCalendarMenu, menu);
            return base.OnCreateOptionsMenu(menu);
        }
    }
}
