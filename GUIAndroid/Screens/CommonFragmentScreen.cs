/*
 * An activity base class that swaps fragments into a single container view and passes drawer open
 * and close events on to callbacks that callers can replace. SwitchScreens builds one fragment
 * transaction. It takes the four animation ids from GetAnimations, replaces the container's
 * fragment, and then either empties the back stack for a root screen or pushes the new screen onto
 * it, before committing.
 */
using System;
using Android.Content.PM;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Java.Interop;

namespace GUIAndroid.Screens
{
    [Android.App.Activity(Label = "", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden | ConfigChanges.Orientation)]
    public class CommonFragmentScreen : SlidingMenuActivity
    {
        /// <summary>
        /// Starts as an empty lambda so OnDrawerOpened can invoke it without a null check.
        /// Assigning null here would make that call throw.
        /// </summary>
        public Action DrawerOpened = () =>
        {
        };

        public Action DrawerClosed = () =>
        {
        };

        /// <summary>
        /// Returns the value of Commit, the back-stack entry id. When isRoot is true, nothing is
        /// added to the back stack.
        /// </summary>
        protected int SwitchScreens(Fragment fragment, bool animated = true, bool isRoot = false, string tag = null)
        {
            int inAnimationId, outAnimationId, popInAnimationId, popOutAnimationId;
            GetAnimations(fragment, out inAnimationId, out outAnimationId, out popInAnimationId, out popOutAnimationId);

            FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
            if (animated)
                transaction = transaction.SetCustomAnimations(inAnimationId, outAnimationId, popInAnimationId, popOutAnimationId);
            if (tag != null)
                transaction.Replace(Resource.Id.container, fragment, tag);
            else
                transaction.Replace(Resource.Id.container, fragment);

            // A root screen first pops every earlier entry, so Back cannot return past it. Any
            // other screen is pushed, so Back reverses it using the pop animations.
            if (isRoot)
                ClearStack();
            else
                transaction.AddToBackStack(null);

            return transaction.Commit();
        }

        #region Private Methods

        private void ClearStack()
        {
            int count = SupportFragmentManager.BackStackEntryCount;

            // Each PopBackStackImmediate runs at once, so the count is read again after every pop,
            // and the loop ends when the stack is empty.
            while (count > 0)
            {
                bool popped = SupportFragmentManager.PopBackStackImmediate();
                count = SupportFragmentManager.BackStackEntryCount;
            }
        }

        /// <summary>
        /// Every screen gets the same four ids; the fragment argument does not change them.
        /// </summary>
        private void GetAnimations(Fragment fragment, out int inAnimationId, out int outAnimationId, out int popInAnimationId, out int popOutAnimationId)
        {
            inAnimationId = Resource.Animation.activity_open_enter_right;
            outAnimationId = Resource.Animation.activity_open_exit_left;
            popInAnimationId = Resource.Animation.activity_close_enter_left;
            popOutAnimationId = Resource.Animation.activity_close_exit_right;
        }

        #endregion Private Methods

        #region CommonActivity overrides
        /// <summary>
        /// The base handler runs before the replaceable callback.
        /// </summary>
        protected override void OnDrawerOpened(object sender, ActionBarDrawerEventArgs e)
        {
            base.OnDrawerOpened(sender, e);
            DrawerOpened();
        }

        protected override void OnDrawerClosed(object sender, ActionBarDrawerEventArgs e)
        {
            base.OnDrawerClosed(sender, e);
            DrawerClosed();
        }
        #endregion CommonActivity overrides
    }
}
