/*
 * Drives a ten-step refresh countdown on the support progress bar, or shows an indeterminate bar
 * while a live-bets websocket is active. OnCreate builds a one-second timer, and the start and
 * stop methods switch it on and off. ToggleWebsocketIfNecesary picks between the websocket and the
 * countdown based on the "WebsocketOn" setting. Resume and pause add and remove handlers on static
 * websocket and settings events.
 */
using System.Timers;
using Android.OS;
using Core.BL;
using Core.BL.Managers;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// Activity base class to be used as a parent to all activities that need autorefresh and display indeterminate websokets connection information.
    /// </summary>
    public class AutorefreshActivity : SlidingMenuActivity
    {
        /// <summary>
        /// No Elapsed handler is attached in this class; Enabled only switches ticking on and off.
        /// </summary>
        protected Timer autorefreshTimer;
        /// <summary>
        /// Set to 0 by StartAutorefreshCountdown and to dataAutorefreshInterval by
        /// StopAutorefreshCountdown.
        /// </summary>
        protected int autorefreshProgress;
        protected int dataAutorefreshInterval = 10;


        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.autorefreshTimer = new Timer();
            this.autorefreshTimer.Interval = 1000;
        }

        protected virtual void InitializeWebsocket() { }
        protected virtual void CloseWebsocket() { }


        /// <summary>
        /// The timer is always disabled, but the bar is left alone while the websocket is active
        /// because it then shows connection state.
        /// </summary>
        protected void StopAutorefreshCountdown()
        {
            autorefreshTimer.Enabled = false;
            if (!Core.DL.BaseSource.IsLiveBetsWsActive)
            {
                this.autorefreshProgress = dataAutorefreshInterval;
                SetSupportProgressBarVisibility(false);
                // 10000 is the top of the window progress range, so the bar reads full.
                SetSupportProgress(10000);
            }
        }

        protected void StartAutorefreshCountdown()
        {
            autorefreshTimer.Enabled = true;
            if (!Core.DL.BaseSource.IsLiveBetsWsActive)
            {
                this.SetSupportProgressBarVisibility(true);
                this.SetSupportProgressBarIndeterminate(false);
                this.autorefreshProgress = 0;
                SetSupportProgress(this.autorefreshProgress);
            }
        }

        /// <summary>
        /// If the setting is on and no socket is active, it starts connecting and still runs the
        /// countdown. If a socket is already active, it shows the indeterminate bar and skips the
        /// countdown.
        /// </summary>
        protected void ToggleWebsocketIfNecesary()
        {
            if (Core.BL.Managers.SettingsManager.IsSettingEnabled("WebsocketOn"))
            {
                if (!Core.DL.BaseSource.IsLiveBetsWsActive)
                {
                    InitializeWebsocket();
                }
                else
                {
                    this.SetSupportProgressBarIndeterminate(true);
                    this.SetSupportProgressBarIndeterminateVisibility(true);
                    return;
                }
            }
            StartAutorefreshCountdown();
        }



        protected virtual void OnWsClosed(object sender, Core.DL.WebSocketType args) { }
        protected virtual void OnWsEstabilished(object sender, Core.DL.WebSocketType args) { }
        protected virtual void OnWsMessage(BetsManager.WebSocketMessageReceivedEventArgs args) { }



        #region Events
        /// <summary>
        /// The events are static, so these handlers are removed to keep a paused activity from
        /// getting callbacks.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            CloseWebsocket();
            Core.BL.Managers.BetsManager.WebSocketMessageReceivedEvent -= OnWsMessage;
            Core.DL.BaseSource.WebSocketConnectionLostEvent -= OnWsClosed;
            Core.DL.BaseSource.WebSocketConnectionSetEvent -= OnWsEstabilished;
            StopAutorefreshCountdown();
            Core.BL.Managers.SettingsManager.GeneralSettingsChangedEvent -= OnSettingsChanged;
        }

        protected override void OnResume()
        {
            base.OnResume();
            Core.BL.Managers.BetsManager.WebSocketMessageReceivedEvent += OnWsMessage;
            Core.DL.BaseSource.WebSocketConnectionLostEvent += OnWsClosed;
            Core.DL.BaseSource.WebSocketConnectionSetEvent += OnWsEstabilished;
            // Subscribing does not start a refresh; only a settings change calls
            // ToggleWebsocketIfNecesary here.
            Core.BL.Managers.SettingsManager.GeneralSettingsChangedEvent += OnSettingsChanged;
        }

        protected void OnSettingsChanged(Core.BL.Managers.SettingsManager.GeneralSettings UserSettings)
        {
            ToggleWebsocketIfNecesary();
        }
        #endregion
    }
}
