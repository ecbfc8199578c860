/*
 * Lists toto draws in a RecyclerView from a dictionary keyed by id, mapping each adapter position
 * to the dictionary's enumeration order through ElementAt. Each row shows the name, the date, the
 * jackpot with the pool and the bet count. A tap passes the holder's position to OnClick, which
 * raises ItemClick with the TotoItem at that position.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Support.V7.Widget;
using Android.Views;
using Core.BL;
using Android.Graphics;
using Android.Widget;
using GUIAndroid;
using Android.App;
using Android.Content;
using System;
using System.Runtime.CompilerServices;

namespace GUIAndroid.Screens
{
    public class TotoListAdapter : RecyclerView.Adapter
    {
        public event System.EventHandler<TotoItem> ItemClick;
        private Dictionary<long, TotoItem> items;
        /// <summary>
        /// Swaps the reference only; positions then follow the new dictionary's enumeration order.
        /// </summary>
        public void SetData(Dictionary<long, TotoItem> items)
        {
            this.items = items;
        }
        public TotoListAdapter(Dictionary<long, TotoItem> items)
        {
            this.items = items;
        }

        /// <summary>
        /// The item is looked up by position at click time, so this depends on the dictionary still
        /// enumerating in the order that was used to bind the row.
        /// </summary>
        void OnClick(int position)
        {
            if (ItemClick != null)
                ItemClick(this, items.ElementAt(position).Value);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.toto_list_item, parent, false);
            TotoViewHolder vh = new TotoViewHolder(v, OnClick);
            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as TotoViewHolder;
            var item = items.ElementAt(position).Value;
            viewHolder.Name.Text = item.Name;
            // Day-month hour:minute with two-digit fields, e.g. 5 March at 9:07 gives "05-03
            // 09:07".
            viewHolder.Date.Text = string.Format("{0}-{1} {2}:{3}", item.Date.Day.ToString("00"), item.Date.Month.ToString("00"), item.Date.Hour.ToString("00"), item.Date.Minute.ToString("00"));
            var jackpot = item.Jackpot.ToString("0.00");
            // Calculated jackpots get the localized total jackpot label in front; other types keep
            // the bare number. A jackpot of 1500 with a pool of 200.5 shows "1500.00 / 200.50",
            // plus the label when one applies.
            switch (item.JackpotType)
            {
                case TotoItem.JackpotTypeEnum.Calculated:
                    jackpot = Android.App.Application.Context.GetString(Resource.String.total_toto_jackpot_name) + ": " + item.Jackpot.ToString("0.00");
                    break;
            }
            viewHolder.Jackpot.Text = string.Format("{0} / {1}", jackpot, item.Pool.ToString("0.00"));
            viewHolder.BetsCount.Text = item.BetsCount.ToString();

            if (position % 2 != 0)
                viewHolder.ItemView.SetBackgroundResource(Resource.Drawable.cell_background);
            else
                viewHolder.ItemView.SetBackgroundResource(Resource.Drawable.cell_border);
        }

        public override int ItemCount
        {
            get
            {
                return items.Count;
            }
        }
    }
}
