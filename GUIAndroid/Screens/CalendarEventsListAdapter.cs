/*
 * Adapts a map of dates to sport events into an Android expandable list, with one group per date
 * and one child row per event. Each group position is the entry at that index in the dictionary's
 * enumeration order, and each child position is an index into that entry's list. A second map from
 * event id to event is rebuilt whenever the data changes, so that a row click, which carries only
 * the id in the row layout's Tag, can be turned back into an event for the EventClicked callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Core.BL;
using Java.Lang;
using Android.Graphics;
using Exception = System.Exception;
using Object = Java.Lang.Object;

namespace GUIAndroid.Screens
{
	public class CalendarEventsListAdapter : BaseExpandableListAdapter
	{
		private Dictionary<DateTime, List<SportEvent>> items;
		private Activity context;

		/// <summary>
		/// Lookup from event id to event, used by OnItemClicked; ToDictionary throws if two events
		/// share an Id.
		/// </summary>
		private Dictionary<long, SportEvent> dict;

		public Action<SportEvent> EventClicked { get; set; }

		public CalendarEventsListAdapter(Activity context, Dictionary<DateTime, List<SportEvent>> items)
		{
			this.context = context;
			this.items = items;

			dict = items.SelectMany(a => a.Value).ToDictionary(a => a.Id);

			// A no-op default lets OnItemClicked invoke the callback without a null check.
			EventClicked = a => { };
		}

		public void SetData(Dictionary<DateTime, List<SportEvent>> items)
		{
			this.items = items;

			// Rebuilt together with items so that clicks resolve against the current data.
			dict = items.SelectMany(a => a.Value).ToDictionary(a => a.Id);
		}

		public override Object GetChild(int groupPosition, int childPosition)
		{
			return items.ElementAt(groupPosition).Value[childPosition].Name;
		}

		public override long GetChildId(int groupPosition, int childPosition)
		{
			return items.ElementAt(groupPosition).Value[childPosition].Id;
		}

		public override int GetChildrenCount(int groupPosition)
		{
			return items.ElementAt(groupPosition).Value.Count();
		}

		public override Object GetGroup(int groupPosition)
		{
			return items.ElementAt(groupPosition).Value.ToString();
		}

		public override long GetGroupId(int groupPosition)
		{
			// Group ids are plain positions, even though HasStableIds reports true.
			return groupPosition;
		}

		public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
		{
			var view = convertView;

			if (view == null)
			{
				view = ((LayoutInflater)context.GetSystemService(Context.LayoutInflaterService))
					.Inflate(Resource.Layout.calendarlist_item, null);
			}

			(view as TextView).Text = items.Keys.ElementAt(groupPosition).ToLongDateString();

			return view;
		}

		public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
		{
			var g = items.ElementAt(groupPosition);
			var item = g.Value[childPosition];

			View itemView;
			if (convertView == null)
				itemView = context.LayoutInflater.Inflate(Resource.Layout.EventListItem, null);
			else
				itemView = convertView;

			TextView tv = itemView.FindViewById<TextView>(Resource.Id.ItemTextEventChampionship);

			// The championship header appears on the first child, and on any child whose Parent
			// differs from the previous one, so consecutive events share one header.
			if (childPosition > 0)
			{
				if (items.ElementAt(groupPosition).Value[childPosition - 1].Parent != item.Parent)
					tv.Visibility = ViewStates.Visible;
				else
				{
					tv.Visibility = ViewStates.Gone;
				}
			}
			else
			{
				tv.Visibility = ViewStates.Visible;
			}

			tv.Text = (item.Parent as Championship).Name;

			// Colours are keyed by the grandparent's id; the stored value is written as hex digits
			// after '#'.
			var id = item.Parent.Parent.Id;

			if (SportTypeColors.Color.ContainsKey(id))
				tv.SetBackgroundColor(Color.ParseColor("#" + SportTypeColors.Color[id].ToString("X")));
			else
				tv.SetBackgroundColor(Color.ParseColor("#0079B8"));

			tv = itemView.FindViewById<TextView>(Resource.Id.ItemTextEventBeginTime);
			// Hour and minute are zero-padded, so 9:05 becomes "09:05".
			tv.Text = $"{item.BeginTime.Hour.ToString("00")}:{item.BeginTime.Minute.ToString("00")}";

			var tv1 = itemView.FindViewById<TextView>(Resource.Id.ItemTextEventBeginDate);
			tv1.Text = $"{item.BeginTime.Day.ToString("00")}/{item.BeginTime.Month.ToString("00")}";

			if (childPosition > 0)
			{
				if (items.ElementAt(groupPosition).Value[childPosition - 1].BeginTime != item.BeginTime)
					tv.Visibility = ViewStates.Visible;
				else
				{
					// Invisible rather than Gone keeps the time column's width when a time
					// repeats.
					tv.Visibility = ViewStates.Invisible;
				}
			}
			else
			{
				tv.Visibility = ViewStates.Visible;
			}

			tv1.Visibility = ViewStates.Gone;

			tv = itemView.FindViewById<TextView>(Resource.Id.ItemTextEventName);
			tv.Text = item.Name;

			var ll = itemView.FindViewById<LinearLayout>(Resource.Id.ll_calendar_event_item);

			if (!item.IsExistsInOfflineEvents)
			{
				tv.SetTextColor(context.Resources.GetColor(Resource.Color.text_lightGray));

				// Tag 0 with Clickable false means the row cannot be clicked; otherwise the Tag
				// carries the event id.
				ll.Tag = 0;
				ll.Clickable = false;
			}
			else
			{
				tv.SetTextColor(context.Resources.GetColor(Resource.Color.text_lightBlue));

				ll.Tag = item.Id;
				ll.Clickable = true;
			}

			// The handler is attached only to freshly inflated rows, so recycled rows keep a
			// single subscription.
			if (convertView == null)
				ll.Click += OnItemClicked;

			tv = itemView.FindViewById<TextView>(Resource.Id.ItemTextCalendarEventComment);
			tv.Text = item.Comment;
			tv.Visibility = !string.IsNullOrWhiteSpace(tv.Text) ? ViewStates.Visible : ViewStates.Gone;

			var divider = itemView.FindViewById<LinearLayout>(Resource.Id.dividerCalendarEvent);

			bool sameChampionshipAsNext;

			// The divider is drawn only when the next child shares this championship; the last
			// child never has a next child, so its divider is transparent.
			if (childPosition + 1 != g.Value.Count)
				sameChampionshipAsNext = g.Value[childPosition + 1].Parent == item.Parent;
			else
				sameChampionshipAsNext = false;

			if (sameChampionshipAsNext)
			{
				divider.SetBackgroundResource(Resource.Drawable.divider);
			}
			else
			{
				divider.SetBackgroundColor(Color.Transparent);
			}

			return itemView;
		}

		public override int GroupCount => items.Count;

		public override bool HasStableIds
		{
			get { return true; }
		}

		public override bool IsChildSelectable(int groupPosition, int childPosition)
		{
			return true;
		}

		void OnItemClicked(object sender, EventArgs e)
		{
			SportEvent item;

			// Tags that match no event in dict, such as the 0 set on unclickable rows, do nothing.
			if (dict.TryGetValue((long)(sender as LinearLayout).Tag, out item))
			{
				EventClicked(item);
			}
		}
	}
}
