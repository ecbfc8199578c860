/*
 * Supplies a spinner with dates taken from a date-to-count dictionary, and each row shows a date
 * in short form beside its count. The indexer and the row views both map a position to a
 * dictionary entry in enumeration order. SetData swaps the dictionary that both of them read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;

namespace GUIAndroid.Screens
{
    public class AvailableDatesSpinnerAdapter : BaseAdapter<DateTime>
    {
        Context context;
        Dictionary<DateTime,int> list;


        public AvailableDatesSpinnerAdapter(Dictionary<DateTime,int> items, Context context)
        {
            list = items;
            this.context = context;
        }

        /// <summary>
        /// Walks the dictionary up to the entry at the given position, so each lookup costs time in
        /// proportion to the position.
        /// </summary>
        public override DateTime this[int position] => list.ElementAt(position).Key;

        public void SetData(Dictionary<DateTime, int> items)
        {
            list = items;
        }



        public override int Count => list.Count;

        public override long GetItemId(int position)
        {
            // Ids are the positions, so an id can point to a different date after SetData.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Past the end this gives a default pair, so the row shows DateTime.MinValue and 0 and
            // does not throw.
            var item = list.ElementAtOrDefault(position);
            View view = convertView;

            // A recycled row is reused as it is, and only a missing one is inflated. Both texts
            // are overwritten below in either case.
            if (view == null)
            {
                view = ((LayoutInflater)context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.AvailableTimeItem, null);
            }
            view.FindViewById<TextView>(Resource.Id.timeTextView).Text = item.Key.ToShortDateString();
            view.FindViewById<TextView>(Resource.Id.timeAvailableTextView).Text = item.Value.ToString();

            return view;
        }
    }
}
