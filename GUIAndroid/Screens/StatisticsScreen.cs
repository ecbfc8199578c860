/*
 * Activity with a sliding menu whose content frame holds an EventStatisticsFragment for one URL.
 * On first creation the URL comes from the launching intent's "url" extra; after recreation it is
 * read from the saved state, where OnSaveInstanceState stores it under the same key. SwitchScreens
 * replaces the fragment in content_frame, either clearing the back stack for a root screen or
 * adding the change to it. The attribute keeps orientation, screen-size and keyboard changes from
 * recreating the activity.
 */
using System;
using System.Text;

using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.OS;
using Java.Lang;

using Core.BL.Managers;
using Core.BL;
using Core.Utils;
using static Core.BL.CommonForm;
using Core.DL;

namespace GUIAndroid.Screens
{
    [Activity(Label = "", ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class StatisticsScreen : SlidingMenuActivity
    {
        private string statisticsUrl;
        
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.SlidingMenuContainerForStatistics);
            SetSlidingMenuView(Resource.Layout.Menu);

            CreateSlidingMenu(Resource.String.slidingMenuTitleStats);

            // A null bundle means a fresh start rather than a restore.
            if (bundle == null)
            {
                statisticsUrl = Intent.GetStringExtra("url");
            }
            else
            {
                statisticsUrl = bundle.GetString("url");
            }

            // Shown as root without animation, so the back stack starts empty.
            SwitchScreens(EventStatisticsFragment.NewInstance(statisticsUrl), false, true);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            outState.PutString("url", statisticsUrl);
        }

        /// <summary>
        /// Returns the identifier from Commit.
        /// </summary>
        public int SwitchScreens(Android.Support.V4.App.Fragment fragment, bool animated = true, bool isRoot = false)
        {
            var transaction = this.SupportFragmentManager.BeginTransaction();
            if (animated)
            {
                int anim_enter, anim_exit;
                GetAnimationSettingsForScreenSwitching(fragment, out anim_enter, out anim_exit);

                transaction.SetCustomAnimations(anim_enter, anim_exit);
            }

            transaction.Replace(Resource.Id.content_frame, fragment);

            // The back stack is cleared before the new transaction commits, so the root screen
            // cannot be popped back to earlier entries.
            if (isRoot)
            {
                RemoveFragments();
            }
            else
            {
                transaction.AddToBackStack(null);
            }

            return transaction.Commit();
        }

        private void RemoveFragments()
        {
            int count = this.SupportFragmentManager.BackStackEntryCount;

            // The count is re-read after each single pop until the stack is empty.
            while (count > 0)
            {
                bool popped = this.SupportFragmentManager.PopBackStackImmediate();

                count = this.SupportFragmentManager.BackStackEntryCount;
            }
        }

        /// <summary>
        /// Both animations are fixed and nextFragment does not affect them.
        /// </summary>
        private void GetAnimationSettingsForScreenSwitching(Android.Support.V4.App.Fragment nextFragment, out int enterAnim, out int exitAnim)
        {
            enterAnim = Resource.Animation.animSlideInLeft;
            exitAnim = Resource.Animation.animSlideOutLeft;
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            this.MenuInflater.Inflate(Resource.Menu.MainMenu, menu);

            // The menu is inflated first and the base result is returned.
            return base.OnCreateOptionsMenu(menu);
        }
    }
}
