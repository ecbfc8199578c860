/*
 * Renders each row of a live-events list grouped by championship, filling a reused or newly
 * inflated row view from one sport event. GetChildView finds the championship by group position
 * and the event by child position, both by walking dictionaries in enumeration order. It derives
 * one "active" flag that sets the enabled state of most fields, and hides fields whose data is
 * blank. The running clock text comes from GetEventTime, which offsets the current time by
 * BetsManager.TimeShift. Score fields changed within the last six seconds blink through an alpha
 * animation.
 */
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

using System;
using System.Collections.Generic;
using System.Linq;

using Core.BL;
using Core.DAL;

namespace GUIAndroid.Screens
{
	public class LiveBetsChampionshipsExpandableListAdapter : ChampionshipsExpandableListAdapter
	{
		#region Private data members

		/// <summary>
		/// Default shared preferences of the context, read on every row bind for the
		/// "SHOW_EN_LANG_2" flag.
		/// </summary>
		private ISharedPreferences prefs;
		#endregion

		public LiveBetsChampionshipsExpandableListAdapter(Context context, Dictionary<long, Championship> championships)
			: base(context, championships)
		{
			prefs = PreferenceManager.GetDefaultSharedPreferences(context);
		}

		/// <summary>
		/// Returns text representing time of the event.
		/// </summary>
		private string GetEventTime(SportEvent se)
		{
			// An empty result makes GetChildView hide the current-time field.
			if (se.TimeType == SportEvent.TimeTypesEnum.Hidden)
				return "";
			switch (se.TimeType)
			{
				case SportEvent.TimeTypesEnum.Fixed:
					// Fixed time shows the minute plus a localized suffix, e.g. CurrentMinute 37
					// gives "37" followed by that suffix.
					return se.CurrentMinute.ToString() + context.GetString(Resource.String.EventTimeMinuteName);
				default:
					DateTime actualTime = se.StartTimeStamp;
					// Year 1 is the DateTime default value, so an unset start time yields empty
					// text.
					if (actualTime.Year == 1) //null
						return "";
					actualTime = DateTime.Now;
					actualTime = actualTime.AddMinutes(se.CurrentMinute);
					// Elapsed time is now plus CurrentMinute minutes, minus TimeShift seconds,
					// minus the start; e.g. a start 20 minutes ago, CurrentMinute 0 and TimeShift
					// 30 give 19 min 30 s.
					TimeSpan ts = actualTime.AddSeconds(-BetsManager.TimeShift) - se.StartTimeStamp;
					// Minutes are the truncated TotalMinutes and are not wrapped into hours, so 75
					// min 5 s shows as "75:05".
					return string.Format("{0}:{1}", (int)ts.TotalMinutes, ts.Seconds.ToString("00"));
			}
		}

		public override Android.Views.View GetChildView(int groupPosition, int childPosition, bool isLastChild, Android.Views.View convertView,
			Android.Views.ViewGroup parent)
		{
			// Cutoff six seconds in the past; a score, intermediate score or additional score
			// modified after it gets the blink animation.
			DateTime modifyDate = DateTime.Now.AddSeconds(-6);
			// ElementAt enumerates the dictionary up to the position on every call, so cost grows
			// with the position and the chosen item follows the dictionary's enumeration order.
			KeyValuePair<long, Championship> championship = championships.ElementAt(groupPosition);
			SportEvent sportEvent = championship.Value.Events.ElementAt(childPosition).Value;

			// A recycled row keeps the previous event's values, so every field below is explicitly
			// set or hidden on each call.
			if (convertView == null)
				convertView = ((LayoutInflater)context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.LiveOurGamesSeventhViewItem, null);

			// Finished, suspended and waiting-for-pause events are shown with disabled fields.
			bool active = sportEvent.BettingStatus != SportEvent.EventBettingStatus.Finished && sportEvent.BettingStatus != SportEvent.EventBettingStatus.Suspended && sportEvent.BettingStatus != SportEvent.EventBettingStatus.WaitingForEventPause;

			TextView tv = convertView.FindViewById<TextView>(Resource.Id.EventBeginTimeTextView);
			tv.Text = string.Format("{0}:{1}", sportEvent.BeginTime.Hour.ToString("00"), sportEvent.BeginTime.Minute.ToString("00"));
			tv.Enabled = active;

			tv = convertView.FindViewById<TextView>(Resource.Id.EventTimeNameTextView);
			tv.Text = sportEvent.TimeName;

			// The preference defaults to true when the key has never been stored.
			bool isShowAdditionalNameInLine = prefs.GetBoolean("SHOW_EN_LANG_2", true);

			tv.Visibility = (string.IsNullOrWhiteSpace(sportEvent.TimeName) || isShowAdditionalNameInLine == false) ? ViewStates.Gone : ViewStates.Visible;
			tv.Enabled = active;

			tv = convertView.FindViewById<TextView>(Resource.Id.EventCurrentTimeTextView);
			tv.Text = GetEventTime(sportEvent);
			tv.Visibility = (string.IsNullOrWhiteSpace(tv.Text)) ? ViewStates.Gone : ViewStates.Visible;
			tv.Enabled = active;

			tv = convertView.FindViewById<TextView>(Resource.Id.EventCurrentGivesStatusTextView);
			SportEvent.CurrentGivesStatusEnum currentGivesStatus = sportEvent.CurrentGivesStatus;
			// Ht puts the marker before the name, At after it; any other status shows the name
			// alone.
			switch (currentGivesStatus)
			{
				case SportEvent.CurrentGivesStatusEnum.Ht:
					tv.Text = "* " + sportEvent.Name;
					break;
				case SportEvent.CurrentGivesStatusEnum.At:
					tv.Text = sportEvent.Name + "* ";
					break;
				default:
					tv.Text = sportEvent.Name;
					break;
			}
			tv.Enabled = active;

			tv = convertView.FindViewById<TextView>(Resource.Id.EventAdditionalInfoTextView);
			tv.Enabled = active;
			List<string> comments = new List<string>() { sportEvent.Comment, sportEvent.TvChannel };
			// Joins only non-blank parts, e.g. a comment and a channel give "comment;channel", and
			// a single part gives that part with no separator.
			string text = string.Join(";", comments.Where((a) => string.IsNullOrWhiteSpace(a) == false));
			// With no comment or channel, the waiting-for-pause text appears alone; otherwise it
			// is appended after a ";".
			if (string.IsNullOrWhiteSpace(text))
			{
				if (sportEvent.BettingStatus == SportEvent.EventBettingStatus.WaitingForEventPause)
				{
					tv.Text = context.GetString(Resource.String.SportEventBettingStatus_WaitingForEventPauseText);
					tv.Visibility = ViewStates.Visible;
				}
				else
					tv.Visibility = ViewStates.Gone;
			}
			else
			{
				tv.Text = text;
				tv.Visibility = ViewStates.Visible;
				if (sportEvent.BettingStatus == SportEvent.EventBettingStatus.WaitingForEventPause)
				{
					tv.Text = tv.Text + ";" + context.GetString(Resource.String.SportEventBettingStatus_WaitingForEventPauseText);
					tv.Visibility = ViewStates.Visible;
				}
			}

			tv = convertView.FindViewById<TextView>(Resource.Id.EventOdinarOnly);
			tv.Visibility = sportEvent.IsOdinarsOnly == false ? ViewStates.Gone : ViewStates.Visible;
			tv.Enabled = active;

			tv = convertView.FindViewById<TextView>(Resource.Id.EventOnline);
			tv.Visibility = sportEvent.IsOnline == false ? ViewStates.Gone : ViewStates.Visible;

			tv = convertView.FindViewById<TextView>(Resource.Id.EventScoreTextView);
			if (string.IsNullOrWhiteSpace(sportEvent.Score) == false)
			{
				tv.Text = sportEvent.Score;
				tv.Visibility = ViewStates.Visible;
				// ObjectAnimator exists only from API level 11, so older devices show the score
				// without blinking.
				if ((int)Build.VERSION.SdkInt >= 11) // Animation
				{
					if (sportEvent.ScoreModifyDate > modifyDate)
					{
						ObjectAnimator slideAnim = ObjectAnimator.OfFloat(tv, "alpha", 1.0F, 0.35F);
						slideAnim.SetDuration(500);
						// Five reverse repeats make six 500 ms passes, about three seconds, ending
						// back at full opacity.
						slideAnim.RepeatCount = 5;
						slideAnim.RepeatMode = ValueAnimatorRepeatMode.Reverse;
						slideAnim.Start();
					}
				}
			}
			else
				tv.Visibility = ViewStates.Gone;
			tv.Enabled = active;

			tv = convertView.FindViewById<TextView>(Resource.Id.EventIntermediateScoresTextView);
			tv.Enabled = active;
			if (string.IsNullOrWhiteSpace(sportEvent.IntermediateScores) == false)
			{
				tv.Text = string.Format("({0})", sportEvent.IntermediateScores);
				tv.Visibility = ViewStates.Visible;
				if ((int)Build.VERSION.SdkInt >= 11) // Animation
				{
					if (sportEvent.IntermediateScoresModifyDate > modifyDate)
					{
						ObjectAnimator slideAnim = ObjectAnimator.OfFloat(tv, "alpha", 1.0F, 0.35F);
						slideAnim.SetDuration(500);
						slideAnim.RepeatCount = 5;
						slideAnim.RepeatMode = ValueAnimatorRepeatMode.Reverse;
						slideAnim.Start();
					}
				}
			}
			else
				tv.Visibility = ViewStates.Gone;

			tv = convertView.FindViewById<TextView>(Resource.Id.EventAdditionalScoreTextView);
			tv.Enabled = active;
			if (string.IsNullOrWhiteSpace(sportEvent.AdditionalScore) == false)
			{
				tv.Text = sportEvent.AdditionalScore;
				tv.Visibility = ViewStates.Visible;
				if ((int)Build.VERSION.SdkInt >= 11) // Animation
				{
					if (sportEvent.AdditionalScoreModifyDate > modifyDate)
					{
						ObjectAnimator slideAnim = ObjectAnimator.OfFloat(tv, "alpha", 1.0F, 0.35F);
						slideAnim.SetDuration(500);
						slideAnim.RepeatCount = 5;
						slideAnim.RepeatMode = ValueAnimatorRepeatMode.Reverse;
						slideAnim.Start();
					}
				}
			}
			else
				tv.Visibility = ViewStates.Gone;


			tv = convertView.FindViewById<TextView>(Resource.Id.EventCornerCountTextView);
			tv.Enabled = active;
			// Visibility follows the main score field; this method never sets the text of this
			// view.
			if (string.IsNullOrWhiteSpace(sportEvent.Score) == false)
			{

				tv.Visibility = ViewStates.Visible;
			}
			else
				tv.Visibility = ViewStates.Gone;

			// Even child positions get the dark row selector, odd ones the light one, giving
			// alternating rows within each championship.
			if (childPosition % 2 == 0)
				convertView.SetBackgroundResource(Resource.Drawable.expandable_listview_row_selector_dark);
			else
				convertView.SetBackgroundResource(Resource.Drawable.expandable_listview_row_selector);

			tv = convertView.FindViewById<TextView>(Resource.Id.ExtrasCountTextView);
			// A positive count shows as "+N"; zero or negative hides the view.
			if (sportEvent.ExtrasCount > 0)
			{
				tv.Text = "+" + sportEvent.ExtrasCount.ToString();
				tv.Visibility = ViewStates.Visible;
			}
			else
				tv.Visibility = ViewStates.Gone;

			View v = convertView.FindViewById<View>(Resource.Id.EventAdditionalTimeLayout);
			// A positive AdditionalTime shows its layout with text such as "+3" followed by the
			// minute suffix; otherwise the whole layout is hidden.
			if (sportEvent.AdditionalTime > 0)
			{
				v.Visibility = ViewStates.Visible;

				tv = v.FindViewById<TextView>(Resource.Id.EventAdditionalTimeTextView);
				tv.Text = string.Format("+{0}{1}", sportEvent.AdditionalTime, context.GetString(Resource.String.EventTimeMinuteName));
			}
			else
				v.Visibility = ViewStates.Gone;

			return convertView;
		}
	}
}
