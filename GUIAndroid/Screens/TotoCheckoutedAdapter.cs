/*
 * Binds a dictionary of TotoChampItem groups to a two-level Android expandable list. Each
 * dictionary value becomes a group row, and each entry of its BetsList becomes a child row. Every
 * callback finds its row by position, using ElementAt over the dictionary and then over BetsList.
 * Row order therefore follows the order those collections enumerate in, and positions stay valid
 * only while the collections are unchanged. Group rows show the champ name, a sport icon and a
 * sport colour. Child rows show one bet's order, event title, start time and chosen marks.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Core.BL;
using System.Linq;
using Android.Graphics;
using System.Collections.Concurrent;

namespace GUIAndroid.Screens
{
    public class TotoCheckoutedAdapter : BaseExpandableListAdapter
    {
        /// <summary>
        /// The long keys are never read; values are reached only by their enumeration position.
        /// </summary>
        protected Dictionary<long, TotoChampItem> items;

        protected Context context;

        public TotoCheckoutedAdapter(Context context, Dictionary<long, TotoChampItem> items)
        {
            this.context = context;
            this.items = items;
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return items.ElementAt(groupPosition).Value.BetsList.ElementAt(childPosition).Value.ChampName;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            // The bet's own Id serves as the child id, which is what lets HasStableIds report
            // true.
            return items.ElementAt(groupPosition).Value.BetsList.ElementAt(childPosition).Value.Id;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View view, ViewGroup parent)
        {
            TotoBetItem betToShow = items.ElementAt(groupPosition).Value.BetsList.ElementAt(childPosition).Value;

            // Inflates only when the list offers no recycled row. A recycled row keeps its old
            // contents, so every field below must be set on each call.
            if (view == null)
            {
                view = context.GetSystemService(Context.LayoutInflaterService).JavaCast<LayoutInflater>()
                    .Inflate(Resource.Layout.RowCheckoutedChildLayout, null);
            }

            view.FindViewById<TextView>(Resource.Id.bet_id).Text = string.Format("{0} {1}", context.GetString(Resource.String.toto_bet_id), betToShow.Order);

            view.FindViewById<TextView>(Resource.Id.bc_bet_name).Text = betToShow.EventTitle;

            // Prints the short date, then a zero-padded 24-hour time, e.g. 9:05 in the evening
            // gives "21:05".
            view.FindViewById<TextView>(Resource.Id.games_date).Text = string.Format("{0} {1}:{2}", betToShow.Date.ToShortDateString(), betToShow.Date.Hour.ToString("00"), betToShow.Date.Minute.ToString("00"));

            TextView marksTextView = view.FindViewById<TextView>(Resource.Id.toto_rate_value);
            // Collects the checked outcomes in fixed 1, X, 2 order. First and second checked gives
            // "1, 2"; nothing checked gives an empty string.
            List<string> marks = new List<string>();
            if (betToShow.IsFirstChecked) marks.Add("1");
            if (betToShow.IsDrawChecked) marks.Add("X");
            if (betToShow.IsSecondChecked) marks.Add("2");
            marksTextView.Text = string.Join(", ", marks);

            // Alternates backgrounds by position within the group: children 0, 2, 4 get the grey
            // drawable, and 1, 3 get the white one.
            if (childPosition % 2 == 0)
            {
                view.SetBackgroundResource(Resource.Drawable.grey_menu_misho);
            }
            else
            {
                view.SetBackgroundResource(Resource.Drawable.white_menu_misho);
            }

            return view;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return items.ElementAt(groupPosition).Value.BetsList.Count;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return items.ElementAt(groupPosition).Value.Name;
        }

        public override long GetGroupId(int groupPosition)
        {
            return items.ElementAt(groupPosition).Value.Id;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View view, ViewGroup parent)
        {
            TotoChampItem group = items.ElementAt(groupPosition).Value;
            if (view == null)
            {
                view = context.GetSystemService(Context.LayoutInflaterService).JavaCast<LayoutInflater>()
                    .Inflate(Resource.Layout.RowCheckoutedLayout, null);
            }

            view.FindViewById<TextView>(Resource.Id.bs_event_title).Text = group.Name;
            var eventImage = view.FindViewById<ImageView>(Resource.Id.bs_event_img);
            try
            {
                // Looks for a drawable whose resource name is the sport id as text, e.g. IdSport 4
                // looks for a drawable named "4". GetIdentifier returns 0 when no such drawable
                // exists, which selects the default icon.
                int resource = context.Resources.GetIdentifier(string.Format("{0}", group.IdSport), "drawable", context.PackageName);
                if (resource > 0)
                {
                    eventImage.SetImageResource(resource);
                }
                else
                {
                    eventImage.SetImageResource(Resource.Drawable.sport_default_icon);
                }
            }
            finally
            {
                // Disposes the image view reference once the icon is set, even if the lookup
                // throws.
                eventImage?.Dispose();
            }

            // Looks up the colour by sport id, formats it as uppercase hex and prefixes "#", so
            // 0xFF3366CC becomes "#FF3366CC". ParseColor accepts only 6 or 8 hex digits. Sports
            // with no entry get white.
            if (SportTypeColors.Color.ContainsKey(group.IdSport))
            {
                view.SetBackgroundColor(Color.ParseColor("#" + SportTypeColors.Color[group.IdSport].ToString("X")));
            }
            else
            {
                view.SetBackgroundColor(Color.ParseColor("#FFFFFF"));
            }

            return view;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        public override int GroupCount
        {
            get
            {
                return items.Count;
            }
        }

        public override bool HasStableIds
        {
            get
            {
                // Ids come from the items' own Id values, so they stay with an item if its
                // position changes.
                return true;
            }
        }
    }
}
