/*
 * Holds the four text views of a toto list row, each found once by id, and reports taps on the row
 * through the supplied callback.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using System;

namespace GUIAndroid.Screens
{
	public class TotoViewHolder : RecyclerView.ViewHolder
    {
        public TextView Date { get; private set; }

        public TextView Name { get; private set; }

        public TextView Jackpot { get; private set; }

        public TextView BetsCount { get; private set; }
        public TotoViewHolder(View itemView, Action<int> OnClick) : base(itemView)
        {
            Date = itemView.FindViewById<TextView>(Resource.Id.tvItemDate);
            Name = itemView.FindViewById<TextView>(Resource.Id.tvItemName);
            Jackpot = itemView.FindViewById<TextView>(Resource.Id.tvJackpot);
            BetsCount = itemView.FindViewById<TextView>(Resource.Id.tvBetCount);
            // Position is read when the tap happens, not when the holder is created, so a recycled
            // holder reports its current row.
            itemView.Click += (sender, e) => OnClick(Position);
        }
	}
}
