/*
 * Adds a once-per-second countdown timer on top of RefreshableFragment. StartAutorefreshCountdown
 * attaches the overridable OnAutorefresh handler and shows a determinate progress bar in the
 * hosting SlidingMenuActivity. StopAutorefreshCountdown detaches the handler, disables the timer
 * and resets the progress. The timer is created in OnCreate, so the countdown must not be started
 * before then, and pausing the fragment always stops it.
 */
using System;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.OS;
using Android.Views;
using Android.Widget;

using Android.Support.V4.App;
using Core.BL;

namespace GUIAndroid.Screens
{
    public class AutoRefreshableFragment : RefreshableFragment
    {
        //! autorefresh timers
        protected Timer autorefreshTimer;

        //! times websocket switch timer
        protected Timer websocketToggleTimer;

        //! текущий прогресс обратного отсчета
        protected Int32 autorefreshProgress;

        //! интервал обратного отсчета для обновления информации в Activity
        protected Int32 dataAutorefreshInterval = 10;

        public AutoRefreshableFragment() : base()
        {
        }

        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Interval is in milliseconds, so Elapsed is raised once a second; System.Timers
            // raises it on a thread-pool thread, not the UI thread.
            autorefreshTimer = new Timer() {
                Interval = 1000
            };
        }

        public override void OnPause()
        {
            base.OnPause();

            // Stopping here keeps the timer from calling OnAutorefresh while the fragment is not
            // in the foreground.
            StopAutorefreshCountdown();
        }

        /// <summary>
        /// Empty hook raised on every timer tick while the countdown runs; subclasses override it,
        /// and it runs off the UI thread.
        /// </summary>
        protected virtual void OnAutorefresh(object sender, ElapsedEventArgs args)
        {
        }

        protected void StopAutorefreshCountdown()
        {
#pragma warning disable
            if (Activity != null) {
                (Activity as SlidingMenuActivity).SetSupportProgressBarVisibility(false);
            }
            autorefreshTimer.Elapsed -= OnAutorefresh;
            autorefreshTimer.Enabled = false;
            // While stopped, progress is parked at the full interval (10 by default), and the bar
            // is set to 10000, the top of the support progress scale.
            autorefreshProgress = dataAutorefreshInterval;
            if (Activity != null)
                (Activity as SlidingMenuActivity).SetSupportProgress(10000);
#pragma warning enable
        }

        protected void StartAutorefreshCountdown()
        {
#pragma warning disable
            if (Activity != null) {
                (Activity as SlidingMenuActivity).SetSupportProgressBarVisibility(true);
                (Activity as SlidingMenuActivity).SetSupportProgressBarIndeterminate(false);
            }
            autorefreshTimer.Elapsed += OnAutorefresh;
            autorefreshTimer.Enabled = true;
            // Each start restarts the countdown from zero and shows an empty bar.
            autorefreshProgress = 0;
            if (Activity != null)
                (Activity as SlidingMenuActivity).SetSupportProgress(autorefreshProgress);
#pragma warning enable
        }
    } // eo class AutoRefreshableFragment
}
