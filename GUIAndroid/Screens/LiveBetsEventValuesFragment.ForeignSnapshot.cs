/*
 * Shows a live sports event's header (teams, scores, clock, comment, additional time) and keeps it
 * current from three sources: web-socket messages, a stored line snapshot, and a server request
 * for the selected event. The field bfq holds the event being shown, and each path writes to it
 * before or while redrawing through ShowEventInfo. HandleRefresh starts refreshEvents and
 * FindEventDataInSnapshot together. FindEventDataInSnapshot also falls back to refreshEvents when
 * the snapshot lacks the event, and the server reply returns through OnEventsReceived. OnResume
 * creates the cancellation source that refresh tasks use, and OnStop cancels it and clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using System.Threading.Tasks;
using System.Threading;
using Android.Animation;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Core.BL;
using Core.BL.Managers;
using Core.DAL;
using BetsManager = Core.BL.Managers.BetsManager;
using Core.DL;
using GUIAndroid.Adapters;
using GUIAndroid.Screens;
using XamDroid.ExpandableRecyclerView;
using Android.Content;
using Android.Support.V4.Content;

namespace GUIAndroid.Screens
{
    public partial class LiveBetsEventValuesFragment : LiveFragment
    {
        /// <summary>
        /// Builds the running-clock text; an empty string makes ShowEventInfo hide the clock view.
        /// </summary>
        private String GetClock(SportEvent ev)
        {
            if(ev.TimeType == SportEvent.TimeTypesEnum.None)
            {
                return "";
            }

            switch (ev.TimeType)
            {
                case SportEvent.TimeTypesEnum.Min:
                    // Minute-only events show the current minute followed by the short minute
                    // label.
                    return ev.CurrentMinute + GetString(Resource.String.MinuteShort);
                default:
                    var timerStart = ev.StartTimeStamp;
                    // Year 1 is what an unset DateTime holds, so an event with no start stamp gets
                    // no clock.
                    if (timerStart.Year != 1)
                    {
                        // Local time is moved back by BetsManager.TimeShift seconds and forward by
                        // CurrentMinute minutes before the start is subtracted. Example: start
                        // 10:00:00, shifted now 10:05:30, CurrentMinute 0 gives a span of 5:30 and
                        // the text "05:30".
                        var currentTime = DateTime.Now.AddSeconds(-BetsManager.TimeShift);
                        currentTime = currentTime.AddMinutes(ev.CurrentMinute);
                        var span = (currentTime - ev.StartTimeStamp);
                        return string.Format("{0:00}:{1:00}", (int)span.TotalMinutes, span.Seconds.ToString("00"));
                    }
                    else
                        return "";
            }
        }

        #region OVERRIDES

        protected override void OnWsEstabilished(object sender, WebSocketType args)
        {
            // Only LiveBets sockets are considered, and the posted UI action is empty, so nothing
            // in the view changes here.
            if (args == WebSocketType.LiveBets)
                this.Activity.RunOnUiThread(() => { });
        }
        protected override void OnWsClosed(object sender, WebSocketType args)
        {
            if (args == WebSocketType.LiveBets)
                this.Activity.RunOnUiThread(() => { });
        }

        /// <summary>
        /// Runs on the UI thread because it writes view-bound fields of bfq and then redraws.
        /// </summary>
        protected override void OnWsMessage(BetsManager.WebSocketMessageReceivedEventArgs args)
        {
            this.Activity.RunOnUiThread(() => {
                // Prefers the matching event from the displayed data; when none matches, the
                // previously held event receives the update only if it has the same id.
                bfq = DataSourceToDisplay.SelectMany(a => a).OfType<SportEvent>().FirstOrDefault(a => a.Id == args.eventId) ?? bfq;
                
                // The id check also drops messages for other events when bfq is the fallback
                // value.
                if (bfq != null && bfq.Id == args.eventId)
                {
                    bfq.TimeType = args.timeType;
                    bfq.TvChannel = args.tvChannel;
                    bfq.NullableEventStateString = args.eventState;
                    bfq.CurrentGivesStatus = args.currentGivesStatus;
                    // The numeric value of the message state is appended to the score text after a
                    // space.
                    bfq.Score = args.Score + " " + (int)args.state;
                    bfq.StartTimeStamp = args.startTimeStamp;
                    bfq.CurrentMinute = args.currentMinute;
                    // A null additional time keeps the value bfq already had.
                    bfq.AdditionalTime = args.additionalTimeInMinutes ?? bfq.AdditionalTime;
                    // Each additional-score entry sums its four arrays, and a total of -1 marks
                    // the entry as empty. If every entry is empty, or there are none, the field
                    // becomes null and the view is hidden. Otherwise entries are ordered by key
                    // and each non-empty one is written as "HO_H:HO_A (HE_H:HE_A)". For example,
                    // sums 2,1,1,0 give "2:1 (1:0)" after the label and a colon.
                    bfq.AdditionalScore = !args.AdditionalScore.All(a => a.Value.HE_A.Sum() + a.Value.HE_H.Sum() + a.Value.HO_A.Sum() + a.Value.HO_H.Sum() == -1) ? Resources.GetString(Resource.String.AdditionalScoresLabel) + ':' + String.Join(", ", args.AdditionalScore.OrderBy(a=>a.Key).Select(a => String.Join(" ", a.Value.HE_A.Sum() + a.Value.HE_H.Sum() + a.Value.HO_A.Sum() + a.Value.HO_H.Sum() != -1 ? a.Value.HO_H.Sum() + ":" + a.Value.HO_A.Sum() : null, a.Value.HE_A.Sum() + a.Value.HE_H.Sum() + a.Value.HO_A.Sum() + a.Value.HO_H.Sum() != -1 ? "(" + a.Value.HE_H.Sum() + ":" + a.Value.HE_A.Sum() + ")" : null))) : null;
                    bfq.IsOnline = args.IsOnline;

                    // A zero line id means no freeze. An Unknown line part is treated as a Full
                    // freeze, and any other part is stored as its integer value. The stop value
                    // below follows the same rule.
                    bfq.FreezeStart = (int)(args.freezeInfo.lineWithFreezeId == 0 ? FreezeInfo.LinePartWithFreeze.No : args.freezeInfo.linePartWithFreeze == FreezeInfo.LinePartWithFreeze.Unknown ? FreezeInfo.LinePartWithFreeze.Full : args.freezeInfo.linePartWithFreeze);
                    bfq.FreezeStop = (int)(args.freezeInfo.lineWithFreezeStopId == 0 ? FreezeInfo.LinePartWithFreeze.No : args.freezeInfo.lineWithFreezePartStopFreeze == FreezeInfo.LinePartWithFreeze.Unknown ? FreezeInfo.LinePartWithFreeze.Full : args.freezeInfo.lineWithFreezePartStopFreeze);

                    // ShowEventInfo receives bfq itself, so its change animations, which compare
                    // against bfq, do not start on this path.
                    ShowEventInfo(bfq);
                    UpdateView();
                }
            });
            return;
        }

        protected override void HandleRefresh(object sender, EventArgs e)
        {
            // Both tasks take refreshCancellation.Token, so this method relies on OnResume having
            // created the source. The snapshot lookup runs at the same time, and its returned task
            // is not awaited.
            Task.Factory.StartNew(() => refreshEvents(), refreshCancellation.Token);
            Task.Factory.StartNew(() => bgh.Enabled = true, refreshCancellation.Token);
            FindEventDataInSnapshot();
        }

        public override void OnResume()
        {
            // A fresh source is needed on every resume because OnStop cancels the previous one and
            // sets it to null.
            refreshCancellation = new System.Threading.CancellationTokenSource();
            bgh.Enabled = true;
            base.OnResume();
        }

        public override void OnPause()
        {
            base.OnPause();
            // Detaches the cart handler and the checkout broadcast receiver so neither fires while
            // the fragment is paused, and disables bgh.
            HybridCartManager.CartChanged -= UpdateCartData;
            Android.Support.V4.Content.LocalBroadcastManager.GetInstance(Android.App.Application.Context).UnregisterReceiver(checkoutResultReceiver);
            bgh.Enabled = false;
        }

        public override void OnStop()
        {
            if (refreshCancellation != null)
            {
                // Cancelling stops refresh tasks that have not started yet. Clearing the field
                // means only the next OnResume supplies a usable token.
                refreshCancellation.Cancel();
                refreshCancellation = null;
            }
            if (quickBetConfirmation != null)
            {
                // Dismissing the quick-bet dialog here keeps it from outliving the stopped screen.
                quickBetConfirmation.Dismiss();
                quickBetConfirmation = null;
            }
            base.OnStop();
        }

        #endregion

        #region FORGROUND

        private void UpdateCartData()
        {
            // Returns early when the fragment is detached, because Activity cannot be used then.
            if (!IsAdded)
                return;

            Activity.RunOnUiThread(UpdateDatafearTV);
        }

        #endregion

        /// <summary>
        /// Returns no groups when there is no Activity. Otherwise it calls SetFilterList first and
        /// then filters by the screen's selected visual groups.
        /// </summary>
        protected System.Collections.Generic.List<IParentObject> FilterVisualGroups(System.Collections.Generic.List<IParentObject> containers)
        {
            if (Activity != null)
            {
                this.SetFilterList();
                if ((this.Activity as LiveBetsEventValuesScreen).selectedVisualGroups != null)
                {
                    if ((this.Activity as LiveBetsEventValuesScreen).selectedVisualGroups.Count() != 0)
                    {
                        // Keeps a container when any of its statistics has a VisualGroupId in the
                        // selection, with a null id counted as 0. An empty or null selection
                        // returns all containers unchanged.
                        return containers.Where(a => (a as ExtraScoreGroup).Statistics.Any(b => ((this.Activity as LiveBetsEventValuesScreen).selectedVisualGroups as List<long>).Contains(b.VisualGroupId ?? 0))).ToList();
                    }
                }

                return containers;
            }

            return new List<IParentObject>();
        }

        public async Task OnEventsReceived(SportTypePayloadCompletedEventArgs reply)
        {
			Check.Dummy(!IsAdded, base.Activity, reply);
            // When the reply holds no events, the alert is shown, but execution continues. The
            // null-conditional lookup below then finds nothing, and the orientation handling still
            // runs.
            var sportEvents = BetsManager.GetSportEvents(reply.Result);
            if (sportEvents == null || sportEvents.Count == 0)
            {
                Activity.RunOnUiThread(() => {
                    ((LiveBetsEventValuesScreen) Activity).ShowAlert(Activity.GetString(Resource.String.NoEventsMessage),
                        (sender, e) => ((FastaExpandableRecyclerViewAdapter) base.Adapter).RefreshEventHeaders());
                });
            }


            // A null SelectedEventId matches no event, so nothing is shown.
            SportEvent selectedEvent = sportEvents?.FirstOrDefault(x => SelectedEventId != null && x.Id == SelectedEventId.Value);

            if (selectedEvent != null)
            {
                // bfq is set before the redraw is posted, so the drawn representation is compared
                // against the raw event for animations.
                bfq = selectedEvent;
                Activity.RunOnUiThread(() => ShowEventInfo(MakeRepresentation(selectedEvent)));
            }

            HandleOrientationChange();
        }

        protected async void OnSnapshotNeeded(long ModifyDate)
        {
            // Called when a snapshot is needed. The passed modify date is not forwarded.
            await FindEventDataInSnapshot();
        }

        private void ShowEventInfo(SportEvent ev)
        {
            // Does nothing without a view, for example before the view is created or after it is
            // destroyed.
            if (View == null)
                return;

            TextView tvRO = View.FindViewById<TextView>(Resource.Id.TextView_StatusIsOnline);
            if (tvRO != null)
                tvRO.Visibility = ev.IsOnline ? ViewStates.Visible : ViewStates.Gone;

            // The preference defaults to true, so the time name shows unless the setting was
            // turned off.
            bool showEn = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(this.Context).GetBoolean("SHOW_EN_LANG_2", true);

            var ts = this.View.FindViewById<TextView>(Resource.Id.textView_liveBets_eventTime);
            if (ts != null)
            {
                ts.Text = ev.TimeName;
                ts.Visibility = !String.IsNullOrWhiteSpace(ev.TimeName) && showEn ? ViewStates.Visible : ViewStates.Gone;
            }

            TextView tvEventName;

            tvEventName = View.FindViewById<TextView>(Resource.Id.textView_liveBets_homeTeam);
            // A red marker is put before the team named by CurrentGivesStatus: Ht marks home and
            // At marks away.
            if (ev.CurrentGivesStatus != SportEvent.CurrentGivesStatusEnum.Ht)
            {
                tvEventName.Text = ev.Home;
            }
            else
            {
                tvEventName.Text = "🔴" + ev.Home;
            }

            tvEventName = View.FindViewById<TextView>(Resource.Id.textView_liveBets_awayTeam);
            if (ev.CurrentGivesStatus != SportEvent.CurrentGivesStatusEnum.At)
            {
                tvEventName.Text = ev.Away;
            }
            else
            {
                tvEventName.Text = "🔴" + ev.Away;
            }

            // tvEventName still refers to the away-team view here. When both team names are blank,
            // that view shows the event name instead.
            if (string.IsNullOrWhiteSpace(ev.Home) && string.IsNullOrWhiteSpace(ev.Away))
            {
                tvEventName.Text = ev.Name;
            }

            tvEventName = View.FindViewById<TextView>(Resource.Id.textView_liveBets_eventScore);
            if (string.IsNullOrWhiteSpace(ev.Score))
            {
                tvEventName.Visibility = ViewStates.Gone;
            }
            else
            {
                tvEventName.Visibility = ViewStates.Visible;
                tvEventName.Text = ev.Score;

                // The flash animation runs only when ev's score differs from bfq's, on API level
                // 11 or higher. When ev is bfq itself, the values are equal and it never runs.
                if (bfq != null && bfq.Score != ev.Score && (int) global::Android.OS.Build.VERSION.SdkInt >= 11)
                {
                    betsEventScoreAnimator.Start();
                }
            }

            tvEventName = View.FindViewById<TextView>(Resource.Id.textView_liveBets_eventIntermediateScore);
            if (string.IsNullOrWhiteSpace(ev.IntermediateScores))
            {
                tvEventName.Visibility = ViewStates.Gone;
            }
            else
            {
                tvEventName.Visibility = ViewStates.Visible;
                tvEventName.Text = string.Format(Activity.GetString(Resource.String.IntermediateScoresLabel), ev.IntermediateScores);

                if (bfq != null && bfq.IntermediateScores != ev.IntermediateScores && (int) global::Android.OS.Build.VERSION.SdkInt >= 11)
                {
                    betsEventIntermediateScoreAnimator.Start();
                }
            }

            tvEventName = View.FindViewById<TextView>(Resource.Id.textView_liveBets_eventAdditionalScores);
            if (string.IsNullOrWhiteSpace(ev.AdditionalScore))
            {
                tvEventName.Visibility = ViewStates.Gone;
            }
            else
            {
                tvEventName.Visibility = ViewStates.Visible;
                tvEventName.Text = ev.AdditionalScore;

                if (bfq != null && bfq.AdditionalScore != ev.AdditionalScore && (int) global::Android.OS.Build.VERSION.SdkInt >= 11)
                {
                    eventAdditionalScoreAnimator.Start();
                }
            }

            tvEventName = View.FindViewById<TextView>(Resource.Id.textView_liveBets_scores);
            // The shared scores block hides only when both the score and the intermediate scores
            // are blank. The additional score is not considered.
            if (string.IsNullOrWhiteSpace(ev.Score) && string.IsNullOrWhiteSpace(ev.IntermediateScores))
            {
                tvEventName.Visibility = ViewStates.Gone;
            }
            else
            {
                tvEventName.Visibility = ViewStates.Visible;
            }

            var tvdatetimetop = View.FindViewById<TextView>(Resource.Id.textView_dateTime);
            // Start hour and minute are each formatted with the resource number format before
            // being placed into the date-time pattern.
            tvdatetimetop.Text = string.Format(Activity.GetString(Resource.String.LiveBetsEventDateTimeFormat), ev.BeginTime.Hour.ToString(Activity.GetString(Resource.String.LessThenTenNumberFormat)), ev.BeginTime.Minute.ToString(Activity.GetString(Resource.String.LessThenTenNumberFormat)));

            clockTextView.Text = GetClock(ev);
            clockTextView.Visibility = !string.IsNullOrWhiteSpace(clockTextView.Text) ? ViewStates.Visible : ViewStates.Gone;

            TextView tvEventComment = View.FindViewById<TextView>(Resource.Id.textView_liveBets_eventComment);
            var list = new System.Collections.Generic.List<string>() { ev.Comment, ev.TvChannel };

            // Comment and TV channel are joined with " - ", and blank parts are dropped. A comment
            // "Break" with no channel gives just "Break".
            string str = String.Join(" - ", list.Where(v => !string.IsNullOrWhiteSpace(v)));
            
            if (!string.IsNullOrWhiteSpace(str))
            {
                tvEventComment.Visibility = ViewStates.Visible;
                tvEventComment.Text = str;
            }
            else
            {
                tvEventComment.Visibility = ViewStates.Gone;
            }

            View viewBetsGroupAdditionalTime = this.View.FindViewById<View>(Resource.Id.viewLiveBetsAdditionalPeriodTime);
            // A layout without the additional-time block or its label ends the method early.
            // Nothing after it is skipped, because this is the last step.
            if (viewBetsGroupAdditionalTime == null)
                return;
            if (ev.AdditionalTime > 0L)
            {
                viewBetsGroupAdditionalTime.Visibility = ViewStates.Visible;
                TextView view = viewBetsGroupAdditionalTime.FindViewById<TextView>(Resource.Id.viewLiveBetsAdditionalPeriodTimeLabel);
                if (view == null)
                    return;
                view.Text = string.Format(this.Activity.Resources.GetString(Resource.String.LiveBetsEventAdditionalPeriodTimeFormat), (object) ev.AdditionalTime, (object) this.Activity.Resources.GetString(Resource.String.MinuteShort));
            }
            else
            {
                viewBetsGroupAdditionalTime.Visibility = ViewStates.Gone;
            }
        }

        protected async Task FindEventDataInSnapshot()
        {
            // Returns early when the fragment is detached, because the request below is built with
            // Activity.
            if (!IsAdded)
                return;

            MultiResult res = null;
            SportEvent found = null;
            // Asks for the stored line snapshot without a screen transition. Only a TaskResult
            // answer is read, and its data is expected to be CartManagerArguments.
            var answ = UniversalServicesHelper.SendRequest(new Core.BL.RequestHandler("LineSnapshot", new object[] { Activity }), suppressTransition: true);
            if(answ is GUIAndroid.MyTask.TaskResult)
            {
                var aPortions =  ((HybridCartManager.CartManagerArguments)((GUIAndroid.MyTask.TaskResult)answ).Data)
                            .Portions;

                // Takes the first portion group whose sport ids contain this value. Inside it,
                // takes the first portion with a set AddDateTime and reads its message.
                var mess = aPortions
                            .Values.FirstOrDefault(a => a.SportIDs.Contains(14459))?.Portion.FirstOrDefault(a => !a.AddDateTime.Equals(DateTime.MinValue))?.Message;

                res = 

                          mess== null ? null 
                          :(MultiResult)((DynamicJson)fastJSON.JSON.Parse(mess))
                          .GetValue("MultiResultWithGroups");
                // The helper returns the matching event and, through the out parameter, replaces
                // res with the result to draw.
                found = LineSnapshotHelpers.FindEventDataInSnapshot(res, out res);
            }

            // A missing snapshot, message or event falls back to a full server request.
            if (found == null)
            {
                await refreshEvents();
                return;
            }
            bfq = found;
            if (res != null)
            {
                if(found != null)
                {
                    bfq = found;
                    // The recycler item's first data slot is replaced so the list shows the
                    // snapshot event.
                    sportEventItem.Data[0] = found;
                }

                var res2 = MakeRepresentation(res);

                tvStaticRoleFirst.Text = res2.Multi.EngTeam;
                tvStaticEventNameFirst.Text = res2.Multi.RusTeam;

                ConstructView();

                Activity.RunOnUiThread(() => ShowEventInfo(res2));

                // Orientation handling is started on a background task after the info redraw is
                // posted.
                Task.Factory.StartNew(HandleOrientationChange);
            }
            else
            {
                bfq = found;
                var r = MakeRepresentation(found);

                tvStaticEventNameFirst.Text = r.Multi.RusTeam;
                tvStaticEventNameSecond.Text = r.Multi.RusDesc;

                ConstructView();
                // When drawing from the event alone, the info is shown only if it has multi
                // details.
                if (found.Multi.Details.Count > 0)
                {
                    Activity.RunOnUiThread(() => ShowEventInfo(r));
                }
            }

        }

        #region METHODS

        public async Task refreshEvents()
        {
            // A new request id is made for each call.
            Guid reqGuest = Guid.NewGuid();
            var l1 = (Activity as LiveBetsEventValuesScreen)?.selectedVisualGroups ?? new List<long>();
            var l2 = CurrentFilter?.Groups?.Select(a => a.ExternalId) ?? new long[0];
            // Selected visual groups and filter group ids are merged without duplicates. For
            // example, [3,5] and [5,7] give [3,5,7].
            var l3 = l1.Concat(l2).Distinct().ToArray();

            // SelectedEventId must have a value, or reading .Value throws. The reply is delivered
            // through the OnEventsReceived callback, with a page of up to 2000 items starting at
            // 0.
            await Task.Factory.StartNew(() => new SportEventRequest(Activity).GetEventsWithGroups(eventIds: new List<long>() { this.SelectedEventId.Value }, pagingInfo: new PagingInfo() { Volume = 2000, Last = 0 }, extravaganzaExtraGroupIds: l3, onGetSportEventsById: OnEventsReceived, reqId: reqGuest));
        }

        #endregion

    }
}
