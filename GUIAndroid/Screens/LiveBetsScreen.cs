/*
 * Hosts the live bets flow as fragments in one activity. A sport-type list is shown as the root,
 * and choosing sport types replaces it with an event list for those ids. That list is pushed onto
 * the back stack, so Back returns to the sport types. SwitchScreens performs every replacement in
 * the single frame container, and the options menu adds a refresh item.
 */
using System;
using Android.App;
using Android.Content.PM;

using Android.Net.Wifi;
using Core.BL;
using Android.Support.V4.App;
using Android.Views;
using GUIAndroid;

namespace GUIAndroid.Screens
{
    [Activity(Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
    public class LiveBetsScreen : SlidingMenuActivity
    {
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            this.SetContentView(Resource.Layout.Screen_Fragment);
            this.SetSlidingMenuView(Resource.Layout.Screen_FragmentMenu);
            this.CreateSlidingMenu(Resource.Id.Id_LiveBetsHeaderMenuButton);
            if (this.SupportFragmentManager.BackStackEntryCount == 0)
            {
                // The lambda forwards the selected id array to SportTypeSelected, and the root is
                // added without animation.
                SwitchScreens(new LiveSportTypeSelectFragment()
                {
                    SportTypeSelected = (long[] cs) => { SportTypeSelected(cs); }
                }, false, true);

            }
        }

        private void SportTypeSelected(long[] caseEntries)
        {
            var fragment = LiveEventSelectFragment.NewInstance(caseEntries);
            fragment.LiveEventSelected = EventSelected;
            SwitchScreens(fragment, false, false);
        }

        private void EventSelected(long caseEntryId)
        {
        }

        public int SwitchScreens(Android.Support.V4.App.Fragment fragment, bool animated = true, bool isRoot = false)
        {
            var ft = SupportFragmentManager.BeginTransaction();

            if (animated)
            {
                int x1Anim, x2Anim;
                GetTransictionAnimation(fragment, out x1Anim, out x2Anim);
                ft.SetCustomAnimations(x1Anim, x2Anim);
            }

            ft.Replace(Resource.Id.FrameLayout, fragment);
            // A non-root fragment adds the transaction to the back stack. A root one instead
            // empties the stack first, so Back from the root leaves the activity rather than
            // revealing older fragments.
            if (!isRoot)
            {
                ft.AddToBackStack(null);
            }
            else
            {
                ClearFragmentsBackStackFromTop();
            }
            // Commit returns the back stack entry id, or a negative value when the transaction was
            // not added to the back stack.
            return ft.Commit();
        }

        private void ClearFragmentsBackStackFromTop()
        {
            var backStackEntryCount = this.SupportFragmentManager.BackStackEntryCount;
            // PopBackStackImmediate runs synchronously, so the count is read again after each pop
            // until it reaches zero.
            while (backStackEntryCount > 0)
            {
                var res = this.SupportFragmentManager.PopBackStackImmediate();
                backStackEntryCount = this.SupportFragmentManager.BackStackEntryCount;
            }
        }

        private void GetTransictionAnimation(Android.Support.V4.App.Fragment fragment, out int x1Anim, out int x2Anim)
        {
            x1Anim = Resource.Animation.exit_to_bottom;
            x2Anim = Resource.Animation.enter_from_top;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.items_refreshable, menu);
            refreshMenuItem = menu.FindItem(Resource.Id.id_main_menu_refresh);
            AdjustRefreshMenuItem();

            return base.OnCreateOptionsMenu(menu);
        }
    }
}
