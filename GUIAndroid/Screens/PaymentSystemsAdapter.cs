/*
 * Lists payment systems from a dictionary in a RecyclerView, one row per entry in the dictionary's
 * enumeration order, on alternating backgrounds. Binding and click handling both map a position to
 * an entry with ElementAt, so a tapped row raises ItemClick with the same CommonPaymentSystem it
 * shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Core.BL;

namespace GUIAndroid.Screens
{
    public class PaymentSystemsAdapter : RecyclerView.Adapter
    {
        Dictionary<string, CommonPaymentSystem> items;

        public event EventHandler<CommonPaymentSystem> ItemClick;

        /// <summary>
        /// Keeps the dictionary by reference, so later edits to it show up in rows bound after
        /// them.
        /// </summary>
        public void SetData(Dictionary<string, CommonPaymentSystem> items){
            this.items = items;
        }

        public PaymentSystemsAdapter(Dictionary<string, CommonPaymentSystem> items)
        {
            this.items = items;
        }

        /// <summary>
        /// Resolves the position through the same ElementAt order used in OnBindViewHolder;
        /// ElementAt walks the entries, so the cost grows with the position.
        /// </summary>
        void OnClick(int position)
        {
            if (ItemClick != null)
                ItemClick(this, items.ElementAt(position).Value);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new PaymentSystemViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.PaymentSystemsInfoView, parent, false), OnClick);
        }

        public override int ItemCount { get { return items.Count; } }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as PaymentSystemViewHolder;
            CommonPaymentSystem item = items.ElementAt(position).Value;

            // Even positions use container2 and odd positions use container1, the same stripe pair
            // as the coefficient groups.
            if (position % 2 == 0)
                holder.ItemView.SetBackgroundResource(Resource.Drawable.container2);
            else
                holder.ItemView.SetBackgroundResource(Resource.Drawable.container1);

            viewHolder.Name.Text = item.Name;
        }

        public class PaymentSystemViewHolder : RecyclerView.ViewHolder
        {
            public TextView Name { get; private set; }

            /// <summary>
            /// The click handler is attached once per holder and reads Position only when tapped,
            /// so a recycled holder reports the row it currently shows.
            /// </summary>
            public PaymentSystemViewHolder(View itemView, Action<int> listener) 
                : base(itemView)
            {
                // Locate and cache view references:
                Name = itemView.FindViewById<TextView>(Resource.Id.CategoryName);
                // Detect user clicks on the item view and report which item
                // was clicked (by layout position) to the listener:
                itemView.Click += (sender, e) => listener(Position);
            }
        }
    }
}
