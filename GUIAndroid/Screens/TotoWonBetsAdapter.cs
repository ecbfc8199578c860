/*
 * Feeds a list of toto win records into an expandable list, one group row per record.
 * GetChildrenCount reports zero, so groups have no child rows. Instead, GetGroupView shows or
 * hides a block of totals inside the group row according to isExpanded, and fills its seven
 * win/percent pairs. SetData swaps in a new list. Ids are plain positions, so HasStableIds is
 * false.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using System.Collections.Concurrent;
using Core.BL.Managers;

namespace GUIAndroid.Screens
{
    public class TotoWonBetsAdapter : BaseExpandableListAdapter
    {
        /// <summary>
        /// Indexed directly by group position. Each record supplies the mark, sum, bet count,
        /// payout and seven win/percent pairs.
        /// </summary>
        protected List<BetsManager.GetTotoWinBetsCompletedEventArgs.TotoWinBet> items;

        protected Context context;

        public void SetData(List<BetsManager.GetTotoWinBetsCompletedEventArgs.TotoWinBet> items)
        {
            // Only replaces the list reference; no change notification is raised here.
            this.items = items;
        }

        public TotoWonBetsAdapter(Context context, List<BetsManager.GetTotoWinBetsCompletedEventArgs.TotoWinBet> items)
        {
            this.context = context;
            this.items = items;
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            // Returns the group's mark whatever childPosition is.
            return items[groupPosition].Mark;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            // Child and group ids are plain positions, which matches HasStableIds being false.
            return childPosition;
        }

        private string setWinCoef(long amount, double result)
        {
            // Formats one pair as "amount - result", e.g. 3 and 12.5 give "3 - 12.5". The double
            // is printed in the current culture, so the decimal separator may be a comma.
            return amount + " - " + result;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View view, ViewGroup parent)
        {
            // Reads only the group's record, ignoring childPosition, and writes the same seven
            // pairs the expanded group view shows.
            var group = items[groupPosition];

            if (view == null)
            {
                view = context.GetSystemService(Context.LayoutInflaterService).JavaCast<LayoutInflater>()
                    .Inflate(Resource.Layout.RowTotoWonBetsChildLayout, null);
            }

            view.FindViewById<TextView>(Resource.Id.total_9).Text = setWinCoef(group.Win9, group.Percent9);
            view.FindViewById<TextView>(Resource.Id.total_10).Text = setWinCoef(group.Win10, group.Percent10);
            view.FindViewById<TextView>(Resource.Id.total_11).Text = setWinCoef(group.Win11, group.Percent11);
            view.FindViewById<TextView>(Resource.Id.total_12).Text = setWinCoef(group.Win12, group.Percent12);
            view.FindViewById<TextView>(Resource.Id.total_13).Text = setWinCoef(group.Win13, group.Percent13);
            view.FindViewById<TextView>(Resource.Id.total_14).Text = setWinCoef(group.Win14, group.Percent14);
            view.FindViewById<TextView>(Resource.Id.total_j).Text = setWinCoef(group.WinJ, group.PercentJ);

            // Shades by group position, so a child row takes the same background as its group.
            if (groupPosition % 2 == 0)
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
            // With zero children the list asks for no child views; the expanded details are drawn
            // inside GetGroupView instead.
            return 0;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return items[groupPosition].Mark;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View view, ViewGroup parent)
        {
            var group = items[groupPosition];

            if (view == null)
            {
                view = context.GetSystemService(Context.LayoutInflaterService).JavaCast<LayoutInflater>()
                    .Inflate(Resource.Layout.RowTotoWonBetsLayout, null);
            }

            TextView betId = view.FindViewById<TextView>(Resource.Id.bet_id);
            betId.Text = group.Mark;

            TextView rateValue = view.FindViewById<TextView>(Resource.Id.toto_rate_value);
            // Shows sum and bet count as "sum - count", e.g. 200 and 4 give "200 - 4".
            rateValue.Text = group.Sum + " - " + group.BetsCount;

            TextView betWinAmount = view.FindViewById<TextView>(Resource.Id.bet_win_amount);
            betWinAmount.Text = group.ToPay.ToString();

            // Shows the totals block only while the group is expanded. A recycled row that was
            // expanded is hidden again here, so totals from another record never show on a
            // collapsed row.
            view.FindViewById<LinearLayout>(Resource.Id.total_coefs).Visibility = isExpanded ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
            // Totals are filled only when the block is visible, so collapsed rows skip the seven
            // lookups.
            if (isExpanded)
            {
                view.FindViewById<TextView>(Resource.Id.total_9).Text = setWinCoef(group.Win9, group.Percent9);
                view.FindViewById<TextView>(Resource.Id.total_10).Text = setWinCoef(group.Win10, group.Percent10);
                view.FindViewById<TextView>(Resource.Id.total_11).Text = setWinCoef(group.Win11, group.Percent11);
                view.FindViewById<TextView>(Resource.Id.total_12).Text = setWinCoef(group.Win12, group.Percent12);
                view.FindViewById<TextView>(Resource.Id.total_13).Text = setWinCoef(group.Win13, group.Percent13);
                view.FindViewById<TextView>(Resource.Id.total_14).Text = setWinCoef(group.Win14, group.Percent14);
                view.FindViewById<TextView>(Resource.Id.total_j).Text = setWinCoef(group.WinJ, group.PercentJ);
            }

            // Even group positions get the grey drawable and odd ones the white, so rows alternate
            // down the list.
            if (groupPosition % 2 == 0)
            {
                view.SetBackgroundResource(Resource.Drawable.grey_menu_misho);
            }
            else
            {
                view.SetBackgroundResource(Resource.Drawable.white_menu_misho);
            }

            return view;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            // No child is selectable.
            return false;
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
                // Ids are positions rather than values tied to a record, so they cannot stay
                // stable when SetData replaces the list.
                return false;
            }
        }
    }
}
