/*
 * Runs the live-event detail screen. OnCreate listens for login, logout and language broadcasts
 * and for cart changes, reads the refresh interval, hooks drawer callbacks, then reloads and
 * refreshes the events. Live updates arrive in OnWebSocketMessageReceived, which holds sem while
 * it merges the main and extra coefficient updates for exceptEventId into evnt, applies the
 * message to dataSource and, when this event changed, finds it again in the snapshot. SetEventData
 * compares the old and new coefficients, rebuilds the grouped list or shows a status title, and
 * then records the event and its timestamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Gms.Analytics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Preferences;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Core.BL;
using Core.BL.Managers;
using GUIAndroid;
using GUIAndroid.Screens;
using XamDroid.ExpandableRecyclerView;

namespace GUIAndroid.Screens
{
    public partial class LiveBetsEventValuesFragment : LiveFragment
    {
        /// <summary>
        /// Pull-to-refresh only reloads when refresher is not clickable; Refreshing is cleared
        /// either way, so the spinner always stops.
        /// </summary>
        private async void OnRefresh()
        {
            if (!refresher.Clickable)
                await refreshEvents();
            refresher.Refreshing = false;
        }

        public override async void OnCreate(Bundle savedInstanceState)
        {
            PrepareScreen();
            IntentFilter filter = new IntentFilter();
            filter.AddAction(Constants.BROADCAST_USER_LOGGED_OUT);
            filter.AddAction(Constants.BROADCAST_USER_LOGGED_IN);
            filter.AddAction(Constants.BROADCAST_LANGUAGE_CHANGED);
            LocalBroadcastManager.GetInstance(Android.App.Application.Context).RegisterReceiver(checkoutResultReceiver, filter);
            HybridCartManager.CartChanged += Instance_CartChanged;

            // The interval is stored as a string preference that defaults to "60"; int.Parse
            // throws on a non-numeric value, which stops OnCreate before Init runs.
            dataAutorefreshInterval = int.Parse(PreferenceManager.GetDefaultSharedPreferences(Context).GetString("Preferences.DataAutorefreshInterval", "60"));
            Init();

            SetAnalyticsScreen("/SportBets");

            if (this.Activity != null)
            {
                // Drawer callbacks are only set when the host activity is a CommonFragmentScreen;
                // other hosts get none.
                if (Activity as CommonFragmentScreen != null)
                {
                    (Activity as CommonFragmentScreen).DrawerOpened = OnDrawerOpened;
                    (Activity as CommonFragmentScreen).DrawerClosed = OnDrawerClosed;
                }
            }

            eventsRefresher.Enabled = true;
            await Reload();

            // When the reloaded event is the one this screen shows, its push data and games load
            // before the general refresh.
            if (evnt != null && evnt.Id == exceptEventId)
            {
                LoadPush(evnt);
                await LoadGames(evnt);
            }

            await refreshEvents();
        }

        private async void OnWebSocketMessageReceived(object sender, BetsManager.WebSocketMessageReceivedEventArgs webSocketMessage)
        {
            // Errored messages, other socket types, and messages that arrive before dataSource
            // exists are dropped before sem is taken.
            if (webSocketMessage.Error != null || webSocketMessage.WebSocketMessageArgs.SocketType != Core.DL.WebSocketType.LiveBets || dataSource == null)
                return;
            try
            {
                // sem makes concurrent handlers run one at a time, so their changes to evnt and
                // dataSource don't interleave; finally releases it even when a step throws.
                await sem.WaitAsync();

                var tasks = new List<Task>();
                bool isChanged = false;

                // Mains and Extras are keyed by event id, and only the entry for exceptEventId is
                // used.
                if (webSocketMessage.Mains != null
                && webSocketMessage.Mains.ContainsKey(exceptEventId))
                {
                    isChanged = true;
                    tasks.Add(Task.Run(() => Core.BL.Managers.BetsManager.DetermineChanges(evnt.MainCoefficients,
                                                                                                           webSocketMessage.Mains[exceptEventId])));
                }
                if (webSocketMessage.Extras != null
                    && webSocketMessage.Extras.ContainsKey(exceptEventId))
                {
                    isChanged = true;
                    tasks.Add(Task.Run(() => Core.BL.Managers.BetsManager.DetermineChanges(evnt.ExtraCoefficients,
                                                                                                           webSocketMessage.Extras[exceptEventId])));
                }

                // The main and extra comparisons run in parallel and both finish before dataSource
                // applies the message.
                if (isChanged)
                    await Task.WhenAll(tasks);
                await dataSource.ApplyWebSocketChanges(webSocketMessage);

                // The snapshot lookup only happens when this event's coefficients were part of the
                // message.
                if (isChanged)
                    await FindEventDataInSnapshot();
            }
            finally
            {
                sem.Release();
            }
        }

        private async Task SetEventData(SportEvent e)
        {
            try
            {

                // The comparison only runs when a different instance replaces evnt; the first call
                // (evnt null) and the same reference skip it.
                if (this.evnt != null && this.evnt != e)
                {
                    await Task.WhenAll(new List<Task>()
                    {
                        Task.Run(() => Core.BL.Managers.BetsManager.DetermineChanges(this.evnt.MainCoefficients, e.MainCoefficients)),
                        Task.Run(() => Core.BL.Managers.BetsManager.DetermineChanges(this.evnt.ExtraCoefficients, e.ExtraCoefficients))
                    });
                }
                this.LoadPush(e);
                if (e.BettingStatus == SportEvent.EventBettingStatus.Active)
                {
                    exceptionList.Clear();
                    var v = new View(Activity);
                    v.SetMinimumHeight(lnl.Height);
                    v.SetBackgroundResource(Resource.Drawable.shadow_above);
                    // Main groups are generated first. Extras get true only when there are no
                    // mains, so with 0 mains and 3 extras the extras take the first-section flag.
                    if (e.MainCoefficients.Count > 0)
                        CommonBetsEventValuesWrapper.GenerateList(exceptionList, e.MainCoefficients, true);
                    if (e.ExtraCoefficients.Count > 0)
                        CommonBetsEventValuesWrapper.GenerateList(exceptionList, e.ExtraCoefficients, (e.MainCoefficients.Count < 1));
                    var evsTitle = this.View.FindViewById<TextView>(Resource.Id.evsTitle);
                    evsTitle.Visibility = Android.Views.ViewStates.Gone;
                }
                else
                {
                    var evsTitle = this.View.FindViewById<TextView>(Resource.Id.evsTitle);
                    evsTitle.Visibility = Android.Views.ViewStates.Visible;
                    // Suspended, delayed and finished events show a title, and any other inactive
                    // status hides it. exceptionList is not cleared here, so the last active list
                    // stays on screen.
                    switch (e.BettingStatus)
                    {
                        case SportEvent.EventBettingStatus.Suspended:
                            evsTitle.Text = GetString(Resource.String.LiveBets_BetsSuspended);
                            break;
                        case SportEvent.EventBettingStatus.WaitingForEventPause:
                            evsTitle.Text = GetString(Resource.String.LiveBets_MatchDelayed);
                            break;
                        case SportEvent.EventBettingStatus.Finished:
                            evsTitle.Text = GetString(Resource.String.LIveBets_Finished);
                            break;
                        default:
                            evsTitle.Visibility = Android.Views.ViewStates.Gone;
                            break;
                    }
                    expandAfterSuspend = true;
                }
                expandableList.SetData(FilterVisualGroups(exceptionList));
                expandableList.NotifyDataSetChanged();
                // The expand flag is cleared after one expansion, so the list only expands again
                // after another inactive state.
                if (expandAfterSuspend && expandableList.ItemCount > 0)
                {
                    expandableList.ExpandAllParents();
                    expandAfterSuspend = false;
                }

                // If any step throws, this line is skipped, so the previous event and timestamp
                // are kept and the exception is only logged.
                evnt = e;
                dataTimestamp = DateTime.UtcNow;
            }
            catch (Exception exc)
            {
                LogAnalyticsException(exc);
            }
        }
    }
}
