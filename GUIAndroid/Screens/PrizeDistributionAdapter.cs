/*
 * Shows prize rows in a list view: each row's bet count, bet sum and event count, with backgrounds
 * alternating by position. Count, the indexer and GetView all read the list that the constructor
 * or SetData last assigned.
 */
using System.Collections.Generic;
using Android.Widget;
using Core.BL;
using Android.App;
using Android.Views;
using Core.Utils;

namespace GUIAndroid.Screens
{
    public class PrizeDistributionAdapter : BaseAdapter<TotoItem.WinList>
    {
        List<TotoItem.WinList> items;
        Activity context;
        /// <summary>
        /// Swaps the list reference only; the previous list is neither copied nor changed.
        /// </summary>
        public void SetData(List<TotoItem.WinList> items)
        {
            this.items = items;
        }

        public PrizeDistributionAdapter(Activity context, List<TotoItem.WinList> items): base()
        {
            this.context = context;
            this.items = items;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override TotoItem.WinList this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            TotoItem.WinList item = items[position];

            // A recycled row is reused when one is passed, so a layout is inflated only for new
            // rows.
            if (convertView == null)
                convertView = context.LayoutInflater.Inflate(Resource.Layout.prize_distribution_item, null);
            
            convertView.FindViewById<TextView>(Resource.Id.tvBetCount).Text = item.BetsCount.ToString();
            convertView.FindViewById<TextView>(Resource.Id.tvBetSum).Text = item.BetSum.ToString();
            convertView.FindViewById<TextView>(Resource.Id.tvEventCount2).Text = item.EventsCount.ToString();
            // Both branches set a background because a recycled row keeps the one from its last
            // position; odd positions such as 1 and 3 get cell_background, even ones cell_border.
            if (position % 2 != 0)
                convertView.SetBackgroundResource(Resource.Drawable.cell_background);
            else
                convertView.SetBackgroundResource(Resource.Drawable.cell_border);
            return convertView;
        }

        /// <summary>
        /// Ids are plain positions, which shift when the list changes, so they are reported as
        /// unstable.
        /// </summary>
        public override bool HasStableIds
        {
            get { return false; }
        }
    }
}
