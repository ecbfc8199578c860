/*
 * Hosts the live scores event list in a layout with a sliding left menu, and runs the sport-type
 * filter flow for it. A filter request opens a filter fragment on top of the list. Applying a
 * filter passes the selected ids to the list fragment, found by its tag. Both applying and
 * cancelling then go back through the activity's back-press handling.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Core.BL;
using Fragment = Android.Support.V4.App.Fragment;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// Задачи акттивити
    /// Содержит :
    /// -список всех главных событий
    /// </summary>
    [Activity(Label = "", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.KeyboardHidden)]
    public class LiveScoresScreen : CommonFragmentScreen, IFilterableBySportTypes
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate ( bundle );

            SetContentView ( Resource.Layout.Main );

            SetSlidingMenuView ( Resource.Layout.MenuLeft );

            CreateSlidingMenu ( Resource.Drawable.open );

            int backstackcount = SupportFragmentManager.BackStackEntryCount;

            LiveScoresEventsListFragment f = this.SupportFragmentManager.FindFragmentByTag ( Const.Fragments.EventsListScreenFragment ) as LiveScoresEventsListFragment;

            // The list fragment is placed only when the back stack is empty. An instance already
            // held under the tag is reused rather than duplicated.
            if ( backstackcount == 0 )
            {
                SwitchScreens ( f ?? new LiveScoresEventsListFragment (), false, true, Const.Fragments.EventsListScreenFragment );
            }
        }
        void IFilterableBySportTypes.ShowFilterRequested( SportType[] availableSportTypes, long[] selectedIds )
        {
        var filterScreen = FilterBySportTypeFragment.NewInstance(availableSportTypes, selectedIds);
                SwitchScreens(filterScreen, isRoot: false);

                TriggerAnalyticsEvent(GAService.GAEventCategory.DataFiltering, "Choosing");
        }

        void IFilterableBySportTypes.OnFilterChanged( long[] selected )
        {
            // If the list fragment is not found by its tag, the selection is dropped, but the back
            // navigation still runs.
            LiveScoresEventsListFragment f = this.SupportFragmentManager.FindFragmentByTag ( Const.Fragments.EventsListScreenFragment ) as LiveScoresEventsListFragment;
            if ( f != null )
                f.SetFilter ( selected );
            OnBackPressed ();
        }
        void IFilterableBySportTypes.OnFilterCanceled()
        {
            OnBackPressed ();
        }

        protected override void OnResume()
        {
            base.OnResume ();

            // This runs on every resume, so the menu entry is highlighted again whenever the
            // screen returns to the foreground.
            HighlightItem ( MenuItemId.LiveScores );
        }
    }
}
