/*
 * Shows each championship's events as child rows of an expandable list, taking group handling from
 * ChampionshipsExpandableListAdapter. GetChildView either inflates a new row or reuses one. It
 * fills in the event's time, date, name and HTML score text, and builds an HTML summary of any
 * extra scores. Two lists of event ids hold per-event toggle state: one decides whether the
 * extra-score panel is shown, the other whether the name and score are cut to a single line. A
 * click adds or removes an event id in the matching list and then calls NotifyDataSetChanged, so
 * the rows are rebuilt through GetChildView with the new state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.Content;
using Android.Widget;
using Android.Views;
using Android.Text;

using Core.BL;

namespace GUIAndroid.Screens
{
    public class OfflineChampionshipsExpandableListAdapter : ChampionshipsExpandableListAdapter
    {
        /// <summary>
        /// Ids of events whose extra-score panel is shown. The list starts empty, so every panel
        /// starts hidden.
        /// </summary>
        List<long> _collapsedExtraScores;
        /// <summary>
        /// Ids of events whose name and score are cut to one ellipsized line. The list starts
        /// empty, so every row starts with its full text.
        /// </summary>
        List<long> _collapsedEvents;

        public OfflineChampionshipsExpandableListAdapter(Context context, Dictionary<long, Championship> championships)
            : base(context, championships)
        {

            _collapsedExtraScores = new List<long>();
            _collapsedEvents = new List<long>();
        }

        /// <summary>
        /// Passing -1 for max lines, with single-line off and no ellipsis, lets the text wrap over
        /// as many lines as it needs.
        /// </summary>
        private void EventTextViewMaxLines(TextView textView, bool collapsed)
        {
            if (collapsed)
            {
                textView.SetMaxLines(1);
                textView.SetSingleLine(true);
                textView.Ellipsize = TextUtils.TruncateAt.End;
            }
            else
            {
                textView.SetMaxLines(-1);
                textView.SetSingleLine(false);
                textView.Ellipsize = null;
            }
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            // Finds the event by its position in the enumeration order of the championship and
            // event dictionaries.
            var eventPair = championships.ElementAt(groupPosition).Value.Events.ElementAt(childPosition);
            SportEvent theEvent = eventPair.Value;

            ImageView scorelayout;
            RelativeLayout eventLayout;

            // Handlers are attached only when a row is first inflated, because a reused row keeps
            // its handlers. Attaching them again would run each toggle twice per click, which
            // cancels it out.
            if (convertView == null)
            {
                LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);

                convertView = inflater.Inflate(Resource.Layout.OfflineEventExpandableListTopItem, null);

                scorelayout = convertView.FindViewById<ImageView>(Resource.Id.ScoreDetailsViewButton);
                scorelayout.Click += ScoreDetailsImageButton_Click;
                eventLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.EventTopElementLayout);
                eventLayout.Click += RelativeLayoutFather_Click;
            }
            else
            {
                scorelayout = convertView.FindViewById<ImageView>(Resource.Id.ScoreDetailsViewButton);
                eventLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.EventTopElementLayout);
            }

            // Tags are reset on every bind because a reused row may have shown another event. The
            // handlers read the boxed long id from the tag to know which event to toggle.
            scorelayout.Tag = theEvent.Id;
            eventLayout.Tag = theEvent.Id;

            using (var timeView = convertView.FindViewById<TextView>(Resource.Id.EventDateTimeHour))
            {
                // Each field is padded to two digits, so 9:05 shows as "09:05", and the date line
                // below shows 3 July as "03/07".
                timeView.Text = string.Format("{0}:{1}",
                    theEvent.BeginTime.Hour.ToString("00"), theEvent.BeginTime.Minute.ToString("00"));
            }

            using (var dayView = convertView.FindViewById<TextView>(Resource.Id.EventDateTimeDay))
            {
                dayView.Text = string.Format("{0}/{1}",
                    theEvent.BeginTime.Day.ToString("00"), theEvent.BeginTime.Month.ToString("00"));
            }

            using (var eventNameView = convertView.FindViewById<TextView>(Resource.Id.EventMarketCompetitorsName))
            {
                EventTextViewMaxLines(eventNameView, _collapsedEvents.Contains(theEvent.Id));
                eventNameView.Text = theEvent.Name;
            }
            
            using (var scoreView = convertView.FindViewById<TextView>(Resource.Id.EventMarketOR))
            {
                // The score is bold. The current score and the comment are each added as a bold
                // extra line only when they are not null.
                var scoretxt = string.Format("Score: <b>{0}</b>", theEvent.Score);
                if (theEvent.IntermediateScores != null)
                    scoretxt += string.Format("<br>Current score: <b>{0}</b>", theEvent.IntermediateScores);
                if (theEvent.Comment != null)
                    scoretxt += string.Format("<br><b>{0}</b>", theEvent.Comment);

                scoreView.TextFormatted = Html.FromHtml(scoretxt);

                EventTextViewMaxLines(scoreView, _collapsedEvents.Contains(theEvent.Id));
            }

            using (var expandableLayout = convertView.FindViewById<TextView>(Resource.Id.ScoreDetailsViewExpandableLayout))
            {
                // The details button appears whenever the event has extra scores, but the panel
                // also needs the event's id in _collapsedExtraScores.
                if (theEvent.ExtraScores.Count > 0)
                {
                    scorelayout.Visibility = ViewStates.Visible;

                    if (_collapsedExtraScores.Contains(theEvent.Id))
                    {
                        expandableLayout.Visibility = ViewStates.Visible;
                        bool hasValue = false;

                        var builder = new StringBuilder();
                        foreach (ExtraScore es in theEvent.ExtraScores)
                        {
                            // A single score is written as its bold name, its value and the
                            // separator "<b> | </b>". hasValue records that a trailing separator
                            // is waiting.
                            if (es is ExtraScoreSingle)
                            {
                                builder.AppendFormat("<b>{0}</b>: ", es.Name);
                                builder.Append((es as ExtraScoreSingle).Value);
                                builder.Append("<b> | </b>");
                                hasValue = true;
                                continue;
                            }

                            // The separator "<b> | </b>" is exactly 10 characters, so removing the
                            // last 10 drops the trailing one before a group's heading is written.
                            if (hasValue)
                            {
                                builder.Remove(builder.Length - 10, 10);
                                hasValue = false;
                            }
                            builder.Append(string.Format(" {0} ", es.Name));

                            // Any extra score that is not single is read as a group. Each entry
                            // shows its name and value, or only the bold name when the value is
                            // null or empty.
                            foreach (ExtraScoreSingle score in (es as ExtraScoreGroup).Values)
                            {
                                if (score.Value != null && score.Value != "")
                                {
                                    builder.AppendFormat("<b>{0}</b>: ", score.Name);
                                    builder.Append(score.Value);
                                }
                                else
                                {
                                    builder.AppendFormat("<b>{0}</b>", score.Name);
                                }

                                builder.Append("<b> | </b>");
                                hasValue = true;
                            }

                            if (hasValue)
                            {
                                builder.Remove(builder.Length - 10, 10);
                                hasValue = false;
                            }
                        }
                        // Drops the last waiting separator so the panel text does not end in " |
                        // ".
                        if (hasValue)
                        {
                            builder.Remove(builder.Length - 10, 10);
                            hasValue = false;
                        }

                        expandableLayout.TextFormatted = Html.FromHtml(builder.ToString());
                    }
                    else
                    {
                        // Clears the formatted text and hides the panel when the event's id is not
                        // in the list.
                        expandableLayout.TextFormatted.Dispose();
                        expandableLayout.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    scorelayout.Visibility = ViewStates.Gone;
                    expandableLayout.Visibility = ViewStates.Gone;
                }
            }

            // Positions 0, 2, 4 get the dark background and odd positions the light one. Both the
            // row and its inner layout are set so a reused row does not keep its old shade.
            if (childPosition % 2 != 0)
            {
                eventLayout.SetBackgroundResource(Resource.Drawable.ExpandableListLightBackground);
                convertView.SetBackgroundResource(Resource.Drawable.ExpandableListLightBackground);
            }
            else
            {
                eventLayout.SetBackgroundResource(Resource.Drawable.ExpandableListDarkBackground);
                convertView.SetBackgroundResource(Resource.Drawable.ExpandableListDarkBackground);
            }

            // These managed wrappers are kept alive because the click handlers receive them as
            // the click sender.

            return convertView;
        }

        private void ScoreDetailsImageButton_Click(object sender, EventArgs e)
        {
            // Each click adds or removes the id, so a second click restores the previous state.
            long Id = (long)((ImageView)sender).Tag;
            if (_collapsedExtraScores.Contains(Id))
            {
                _collapsedExtraScores.Remove(Id);
            }
            else
            {
                _collapsedExtraScores.Add(Id);
            }

            // The visible rows are rebuilt through GetChildView, which reads the updated list and
            // shows or hides the panel.
            this.NotifyDataSetChanged();
        }

        private void RelativeLayoutFather_Click(object sender, EventArgs e)
        {
            // Reads the id stored on the row layout in GetChildView and toggles the one-line
            // display for that event only.
            long Id = (long)((RelativeLayout)sender).Tag;
            if (_collapsedEvents.Contains(Id))
            {
                _collapsedEvents.Remove(Id);
            }
            else
            {
                _collapsedEvents.Add(Id);
            }

            // Rebinding applies EventTextViewMaxLines to both the name view and the score view of
            // the toggled row.
            this.NotifyDataSetChanged();
        }
    }


}
