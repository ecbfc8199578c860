/*
 * Event data carrying a drawer view, a slide offset and a new state; each property reads and
 * writes its own backing field without checks.
 */
using System;
using Android.Views;

namespace GUIAndroid
{
    public class ActionBarDrawerEventArgs : EventArgs
    {
        /// <summary>
        /// Unset fields stay null, 0f and 0, since no constructor assigns them.
        /// </summary>
        private View mDrawerView;
        private float mSlideOffset;
        private int mNewState;

        public View DrawerView
        {
            get { return mDrawerView; }
            set { mDrawerView = value; }
        }

        public float SlideOffset
        {
            get { return mSlideOffset; }
            set { mSlideOffset = value; }
        }

        public int NewState
        {
            get { return mNewState; }
            set { mNewState = value; }
        }
    }
}
