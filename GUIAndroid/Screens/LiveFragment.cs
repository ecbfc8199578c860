/*
 * A base fragment for live screens that links an auto-refresh countdown, shown in the host
 * activity's progress bar, to the fragment lifecycle and to websocket events. OnResume subscribes
 * to message, connection-lost, connection-set and settings events, reads the refresh interval from
 * shared preferences and starts the countdown. OnPause closes the socket, unsubscribes and stops
 * the countdown. The websocket methods are empty virtual hooks, so derived fragments supply the
 * actual socket work, and settings changes go through ToggleWebsocketIfNecesary.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Preferences;
using Android.Support.V4.App;

using Core.BL;
using Core.BL.Managers;
using Core.DL;

using fastJSON;


namespace GUIAndroid.Screens
{
    public class LiveFragment : AutoRefreshableFragment
    {
        #region Members

        protected const long CACHE_TIMEOUT = 300;

		/// <summary>
		/// Seconds between two refreshes while the user has set no other.
		/// </summary>
		protected const string AUTOREFRESH_INTERVAL = "10";

        protected DateTime? dataTimestamp;

        protected Dictionary<long, SportType> cache;

        protected bool isVisible = false;

        #endregion

        #region Construction

        public LiveFragment()
            : base()
        {
            cache = new Dictionary<long, SportType>();
        }

        #endregion

        #region Countdown control methods

        /// <summary>
        /// Maps progress onto the 0 to 10000 range the support progress bar uses: with an interval
        /// of 10 and a progress of 5 it sets 5000. A detached fragment (Activity null) draws
        /// nothing, and the cast assumes the host is a SlidingMenuActivity.
        /// </summary>
        protected void AdjustAutorefreshProgress()
        {
            if (Activity != null)
            {
                ((SlidingMenuActivity)Activity).SetSupportProgress(10000 * autorefreshProgress / dataAutorefreshInterval);
            }
        }

        protected void stopAutorefreshCountdown()
        {
            if (Activity != null)
            {
                ((SlidingMenuActivity)Activity).SetSupportProgressBarVisibility(false);
            }

            autorefreshTimer.Enabled = false;
            // Setting progress to the full interval and the bar to 10000 leaves both at the
            // completed state once stopped.
            autorefreshProgress = dataAutorefreshInterval;

            if (Activity != null)
            {
                ((SlidingMenuActivity)Activity).SetSupportProgress(10000);
            }
        }

        protected void startAutorefreshCountdown()
        {
            if (Activity != null)
            {
                ((SlidingMenuActivity)Activity).SetSupportProgressBarVisibility(true);
            }

            autorefreshTimer.Enabled = true;
            // Counting restarts from zero, so the bar starts empty.
            autorefreshProgress = 0;

            if (Activity != null)
            {
                ((SlidingMenuActivity)Activity).SetSupportProgress(autorefreshProgress);
            }
        }

        #endregion

        #region Lifecycle

        public override void OnResume()
        {
            base.OnResume();

            BetsManager.WebSocketMessageReceivedEvent += OnWsMessage;

            BaseSource.WebSocketConnectionLostEvent += OnWsClosed;

            BaseSource.WebSocketConnectionSetEvent += OnWsEstabilished;

            // Subscribes on every resume and is removed in OnPause, which keeps exactly one
            // handler attached while visible.
            SettingsManager.GeneralSettingsChangedEvent += new SettingsManager.UserSettingsChangedEventHandler(OnSettingsChanged);

            isVisible = true;

            // A missing key falls back to AUTOREFRESH_INTERVAL; a stored value that is not a
            // number makes int.Parse throw here.
            dataAutorefreshInterval = int.Parse(PreferenceManager.GetDefaultSharedPreferences(Context).GetString("LiveBetsAutorefreshFrequency", AUTOREFRESH_INTERVAL));
            startAutorefreshCountdown();
        }

        public override void OnPause()
        {
            base.OnPause();

            CloseWebsocket();

            BetsManager.WebSocketMessageReceivedEvent -= OnWsMessage;

            BaseSource.WebSocketConnectionLostEvent -= OnWsClosed;

            BaseSource.WebSocketConnectionSetEvent -= OnWsEstabilished;

            isVisible = false;

            stopAutorefreshCountdown();

            // Removing a new delegate instance still unsubscribes, since delegates with the same
            // target and method compare equal.
            SettingsManager.GeneralSettingsChangedEvent -= new SettingsManager.UserSettingsChangedEventHandler(OnSettingsChanged);
        }

        #endregion

        #region Websocket Handling
        /// <summary>
        /// The argument is ignored; ToggleWebsocketIfNecesary reads the current settings itself.
        /// </summary>
        protected void OnSettingsChanged(SettingsManager.GeneralSettings UserSettings)
        {
            ToggleWebsocketIfNecesary();
        }

        /// <summary>
        /// The hooks below do nothing in this class and only act when a derived fragment overrides
        /// them.
        /// </summary>
        protected virtual void InitializeWebsocket()
        {

        }

        protected virtual void CloseWebsocket()
        {

        }

        protected virtual void OnWsClosed(object sender, WebSocketType args)
        {
        }

        protected virtual void OnWsEstabilished(object sender, WebSocketType args)
        {
        }

        protected virtual void OnWsMessage(BetsManager.WebSocketMessageReceivedEventArgs args)
        {
        }

        protected void ToggleWebsocketIfNecesary()
        {
            // If the setting is off, the method skips straight to the countdown.
            if (SettingsManager.IsSettingEnabled("showlivebetswebsocket"))
            {
                if (BaseSource.IsLiveBetsWsActive)
                {
                    if (Activity != null)
                    {
                        if (Activity is SlidingMenuActivity)
                        {
                            ((SlidingMenuActivity)Activity).SetSupportProgressBarIndeterminate(true);
                            ((SlidingMenuActivity)Activity).SetSupportProgressBarIndeterminateVisibility(true);
                        }
                    }
                    // With a live socket, the indeterminate bar is shown and the return skips the
                    // timed countdown.
                    return;
                }
                // If the socket is enabled but not active, it is opened, and the countdown below
                // still starts.
                InitializeWebsocket();
            }
            StartAutorefreshCountdown();
        }
        #endregion
    }
}
