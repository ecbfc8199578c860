/*
 * Builds the rows of an expandable list of settled bets: each group row is one bet's coupon
 * header, and each child row is one event inside that bet. Both overrides pick the bet by position
 * through ElementAt on the inherited items dictionary, so row order follows the dictionary's
 * enumeration order. A status of Win, MoneyBack or Loss maps to green, yellow or gray, and any
 * other status, including none, maps to black. A view passed in for reuse is filled in place, so
 * fields and visibility are set again on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Core.BL;

namespace GUIAndroid.Screens
{
    public class CalcualtedBetsAdapter : CommonBetsAdapter
    {
        /// <summary>
        /// Keeps the base adapter's setup; the inherited items and context are what both overrides
        /// read.
        /// </summary>
        public CalcualtedBetsAdapter(Android.App.Activity context, Dictionary<Int64, Core.BL.CommonBet> items) : base(context, items)
        {
            // do nothing
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View view, ViewGroup parent)
        {
            // ElementAt walks the dictionary from its start, so groupPosition must be below the
            // item count, and the cost grows with the position.
            CommonBet bet = items.ElementAt(groupPosition).Value;
            CommonBet.BetTypes type = bet.BetType;
            CommonBet.BetStatus? status = null;
            double? bonusPercent = null;

            if (view == null)
                view = context.LayoutInflater.Inflate(Resource.Layout.betgroupcalculated, null);

            TextView textView = view.FindViewById<TextView>(Resource.Id.current_date);
            // Day and month are zero-padded before formatting, so 5 March becomes "05" and "03".
            textView.Text = String.Format(context.GetString(Resource.String.date), bet.Date.Day.ToString("00"), bet.Date.Month.ToString("00"));
            textView = view.FindViewById<TextView>(Resource.Id.tbCouponTime);
            textView.Text = String.Format(context.GetString(Resource.String.time), bet.Date.Hour.ToString("00"), bet.Date.Minute.ToString("00"));
            textView = view.FindViewById<TextView>(Resource.Id.txbCouponNumber);
            textView.Text = String.Format(context.GetString(Resource.String.couponnumber), bet.Number);

            textView = view.FindViewById<TextView>(Resource.Id.updated_on);
            // Ordinar bets get a fixed resource label, while System, Express and Toto bets show
            // the bet's own Name.
            switch (type)
            {
                case CommonBet.BetTypes.Ordinar:
                    textView.Text = context.GetString(Resource.String.activeordinarbets);
                    break;

                case CommonBet.BetTypes.System:
                    textView.Text = bet.Name;
                    break;
                case CommonBet.BetTypes.Express:
                    textView.Text = bet.Name;
                    break;
                case CommonBet.BetTypes.Toto:
                    textView.Text = bet.Name;
                    break;
            }

            textView = view.FindViewById<TextView>(Resource.Id.tbCouponSum);
            // The stake text is the Sum, a resource suffix and the inherited currency, joined in
            // that order.
            textView.Text = bet.Sum + context.GetString(Resource.String.gryvnya) + currency;
            textView = view.FindViewById<TextView>(Resource.Id.tbCouponOdds);

            // A zero coefficient is shown as empty text rather than "0".
            if (bet.Coefficient == 0) 
                textView.Text = "";
            else
                textView.Text = bet.Coefficient.ToString();

            textView = view.FindViewById<TextView>(Resource.Id.potential_win);
            textView.Text = bet.PotentialWin + context.GetString(Resource.String.gryvnya) + currency;

            // From here textView still points at the potential win field, so the status colors
            // both that text and the whole group background.
            status = bet.Status;

            if (status == CommonBet.BetStatus.Win)
            {
                view.SetBackgroundResource(Resource.Drawable.greengradient);
                textView.SetTextColor(context.Resources.GetColor(Resource.Color.dark_green));
            }
            else if (status == CommonBet.BetStatus.MoneyBack)
            {
                view.SetBackgroundResource(Resource.Drawable.yellowgradient);
                textView.SetTextColor(context.Resources.GetColor(Resource.Color.dark_yellow));
            }
            else if (status == CommonBet.BetStatus.Loss)
            {
                view.SetBackgroundResource(Resource.Drawable.graygradient);
                textView.SetTextColor(context.Resources.GetColor(Resource.Color.dark_gray));
            }
            else
            {
                // The transparent background and black text reset any colors kept by a reused row.
                view.SetBackgroundColor(Color.Transparent);
                textView.SetTextColor(Color.Black);
            }

            textView = view.FindViewById<TextView>(Resource.Id.tbCouponBonus);
            bonusPercent = bet.BonusPercent;

            // The bonus row is shown only when a percentage exists; Gone also removes it from the
            // layout, so it takes no space.
            if (bonusPercent.HasValue)
            {
                textView.Text = String.Format(context.Resources.GetString(Resource.String.bonus), bonusPercent.Value);
                textView.Visibility = ViewStates.Visible;
            }
            else
            {
                textView.Text = "";
                textView.Visibility = ViewStates.Gone;
            }

            return view;
        }

        /// <summary>
        /// childPosition indexes the Events list of the bet chosen by groupPosition, so it must be
        /// below that list's count.
        /// </summary>
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View view, ViewGroup parent)
        {
            KeyValuePair<Int64, CommonBet> pair = items.ElementAt(groupPosition);
            CommonBet.EventItem eventItem = pair.Value.Events[childPosition];
            CommonBet.BetStatus? status = eventItem.Status;
            Color color;

            // The color is chosen before the row is filled because it is applied to both the final
            // and the intermediate result fields.
            if (status == CommonBet.BetStatus.Win)
                color = context.Resources.GetColor(Resource.Color.dark_green);
            else if (status == CommonBet.BetStatus.MoneyBack)
                color = context.Resources.GetColor(Resource.Color.dark_yellow);
            else if (status == CommonBet.BetStatus.Loss)
                color = context.Resources.GetColor(Resource.Color.dark_gray);
            else
                color = Color.Black;

            if (view == null)
                view = context.LayoutInflater.Inflate(Resource.Layout.calcualtedrowbet, null);

            TextView textView = view.FindViewById<TextView>(Resource.Id.current_date);
            textView.Text = String.Format(context.GetString(Resource.String.date), eventItem.Date.Day.ToString("00"), eventItem.Date.Month.ToString("00"));
            textView = view.FindViewById<TextView>(Resource.Id.txbMatchIsUp);
            // The live marker has no text set here; only its visibility follows IsLive.
            textView.Visibility = eventItem.IsLive ? ViewStates.Visible : ViewStates.Gone;
            textView = view.FindViewById<TextView>(Resource.Id.txbEventTime);
            textView.Text = String.Format(context.GetString(Resource.String.time), eventItem.Date.Hour.ToString("00"), eventItem.Date.Minute.ToString("00"));
            textView = view.FindViewById<TextView>(Resource.Id.txbMatchName);
            textView.Text = eventItem.ChampionshipName;
            textView = view.FindViewById<TextView>(Resource.Id.txbEventName);
            textView.Text = eventItem.Name;
            textView = view.FindViewById<TextView>(Resource.Id.txbBetSign);
            textView.Text = eventItem.Symbol;
            textView = view.FindViewById<TextView>(Resource.Id.tbCouponOdds);

            // As in the group row, a zero coefficient leaves the odds field empty.
            if (eventItem.Coefficient == 0)
                textView.Text = "";
            else
                textView.Text = eventItem.Coefficient.ToString();

            textView = view.FindViewById<TextView>(Resource.Id.txbMatchResult);
            textView.SetTextColor(color);

            // A null, empty or whitespace-only result hides the field; its text is assigned only
            // when the field is shown.
            if (string.IsNullOrWhiteSpace(eventItem.Result))
                textView.Visibility = ViewStates.Gone;
            else
            {
                textView.Visibility = ViewStates.Visible;
                textView.Text = eventItem.Result;
            }

            textView = view.FindViewById<TextView>(Resource.Id.txbMatchIntResult);
            textView.SetTextColor(color);

            if (string.IsNullOrWhiteSpace(eventItem.IntermediateResult))
                textView.Visibility = ViewStates.Gone;
            else
            {
                textView.Visibility = ViewStates.Visible;
                // The intermediate result is trimmed before display, unlike the final result
                // above.
                textView.Text = eventItem.IntermediateResult.Trim();
            }

            // Each child row gets the same background whatever its status; status affects only the
            // two result text colors.
            view.SetBackgroundResource(Resource.Drawable.blackgradient);

            return view;
        }
    }
}
