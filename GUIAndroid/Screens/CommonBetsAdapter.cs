/*
 * Feeds an Android expandable list with bets held in a dictionary keyed by a long id. Each
 * dictionary entry becomes a group row, and that entry's Events list supplies its child rows.
 * Every position lookup walks the dictionary with ElementAt, so group order is the dictionary's
 * enumeration order, and the id, count and view methods must all see the same dictionary.
 * GetGroupView fills a bet summary row with date, number or VIP markers, bet type, coefficient,
 * stake, potential win and bonus. GetChildView fills one event row coloured by its status, and the
 * currency symbol resolved in the constructor is appended to money amounts.
 */
namespace GUIAndroid.Screens
{
    using System.Collections.Generic;
    using System.Linq;
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using Core.BL;
    using Core.Utils;
    using static Core.BL.CommonBet;

    public class CommonBetsAdapter : BaseExpandableListAdapter
    {
        /// <summary>
        /// Bets by key. The key doubles as the group id, and ElementAt(groupPosition) makes each
        /// lookup a linear walk from the start.
        /// </summary>
        protected Dictionary<long, CommonBet> items;
        protected Activity context;
        /// <summary>
        /// Currency symbol filled through the constructor's out argument and appended after the
        /// stake and potential win.
        /// </summary>
        protected string currency;

        /// <summary>
        /// Swaps the dictionary reference only. The position-based methods read whichever
        /// dictionary is current on their next call.
        /// </summary>
        public void SetData(Dictionary<long, CommonBet> items)
        {
            this.items = items;
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            // Returns the event name, not the event object, for the child at this position.
            return this.items.ElementAt(groupPosition).Value.Events[childPosition].Name;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return this.items.ElementAt(groupPosition).Value.Events[childPosition].Id;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return this.items.ElementAt(groupPosition).Value.Events.Count;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return this.items.ElementAt(groupPosition).Value.Number;
        }

        public override long GetGroupId(int groupPosition)
        {
            // Dictionary keys are unique, which is what lets HasStableIds report true for groups.
            return this.items.ElementAt(groupPosition).Key;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        public override int GroupCount
        {
            get { return this.items.Count; }
        }

        public override bool HasStableIds
        {
            get { return true; }
        }

        public CommonBetsAdapter(Activity context, Dictionary<long, CommonBet> items)
        {
            // The symbol is looked up once from the current language and the account IdType, so
            // amounts keep this symbol for the adapter's lifetime.
            Utils.TryGetCurrencySymbolByCode(Core.DL.LanguageMapper.CurrentLanguage, Core.BL.Managers.AuthorizationManager.accountInfo.IdType, out this.currency);
            this.context = context;
            this.items = items;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View view, ViewGroup parent)
        {
            var item = this.items.ElementAt(groupPosition);
            CommonBet common = item.Value;

            // Android passes back a previously used row when one is available, so this only
            // inflates when none is given. Every field below must therefore be set on each call to
            // clear values left by another bet.
            if (view == null)
                view = this.context.LayoutInflater.Inflate(Resource.Layout.payment_row_group, null);

            var txtDate = view.FindViewById<TextView>(Resource.Id.txtDate);
            // Day and month are padded to two digits, so a bet on 5 March shows 05.03.
            txtDate.Text = string.Format("{0}.{1}", common.Date.Day.ToString("D2"), common.Date.Month.ToString("D2"));
            var txtTime = view.FindViewById<TextView>(Resource.Id.txtTime);
            txtTime.Text = string.Format("TIME_FORMAT", common.Date.Hour.ToString("D2"), common.Date.Minute.ToString("D2"));

            var numberTextView = view.FindViewById<TextView>(Resource.Id.txtNumber);
            // VIP bets hide the number and show both VIP views. Non-VIP bets show the number
            // followed by a colon, for example 12:.
            if (common.IsVip)
                numberTextView.Visibility = ViewStates.Gone;
            else
            {
                numberTextView.Visibility = ViewStates.Visible;
                numberTextView.Text = string.Format("{0}:", common.Number);
            }

            var vipImageView = view.FindViewById<TextView>(Resource.Id.vipImage);
            vipImageView.Visibility = common.IsVip ? ViewStates.Visible : ViewStates.Gone;
            var vipTextView = view.FindViewById<TextView>(Resource.Id.txtBonusVip);
            vipTextView.Visibility = common.IsVip ? ViewStates.Visible : ViewStates.Gone;
            // The label and its style flip together. A canceled VIP shows the make-VIP text with
            // the VIPAdd style; otherwise it shows the remove-VIP text with the VIPRemove style.
            vipTextView.SetText(common.IsVipCanceled ? Resource.String.VIPBetMakeVIP : Resource.String.VIPBetRemoveVIP);
            vipTextView.SetTextAppearance(this.context,common.IsVipCanceled ? Resource.Style.VIPAdd : Resource.Style.VIPRemove);

            var textView = view.FindViewById<TextView>(Resource.Id.txtBetTypes);
            var betType = common.BetType;
            // Singles use a localized label. System, Express and Toto show the bet's own name with
            // its first letter raised, and any other type falls back to the literal Vip.
            switch(betType)
            {
                case BetTypes.Ordinar:
                    textView.Text = this.context.GetString(Resource.String.CommonBetSingle).UppercaseFirst();
                    break;
                case BetTypes.System:
                    textView.Text = common.Name.UppercaseFirst();
                    break;
                case BetTypes.Express:
                    textView.Text = common.Name.UppercaseFirst();
                    break;
                case BetTypes.Toto:
                    textView.Text = common.Name.UppercaseFirst();
                    break;
                default:
                    textView.Text = "Vip";
                    break;
            }

            var coeffTextView = view.FindViewById<TextView>(Resource.Id.txtCoeff);
            // A zero coefficient is shown as an empty field instead of 0.
            if (common.Coefficient != 0)
                coeffTextView.Text = (common.Coefficient).ToString();
            else
                coeffTextView.Text = "";

            var textViewAmount = view.FindViewById<TextView>(Resource.Id.txtAmount);
            textViewAmount.Text = (common.Sum).ToString() + " " + this.currency;

            var potentialWinTextView = view.FindViewById<TextView>(Resource.Id.txtPotentialWinAmount);
            var choice = view.FindViewById<TextView>(Resource.Id.lblPotentialWin);
            // Toto bets show no potential win and hide its label. All other types show the amount
            // followed by the currency symbol.
            if (item.Value.BetType == BetTypes.Toto)
            {
                potentialWinTextView.Text = "";
                choice.Visibility = ViewStates.Gone;
            }
            else
            {
                potentialWinTextView.Text = (common.PotentialWin).ToString() + " " + this.currency;
                choice.Visibility = ViewStates.Visible;
            }

            var txtBonus = view.FindViewById<TextView>(Resource.Id.txtBonus);

            double? bonus = item.Value.BonusPercent;

            // The bonus row appears only when BonusPercent has a value, and that value is passed
            // into the localized BetBonus format string.
            if (bonus != null)
            {
                txtBonus.Text = string.Format(((Context)this.context).Resources.GetString(Resource.String.BetBonus), bonus.Value);
                txtBonus.Visibility = ViewStates.Visible;
            }
            else
            {
                txtBonus.Text = "";
                txtBonus.Visibility = ViewStates.Gone;
            }
            // The background is set on every call so a recycled view always gets the group colour.
            view.SetBackgroundColor(((Context)this.context).Resources.GetColor(Resource.Color.payment_group_back));
            return view;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View view, ViewGroup parent)
        {
            var item = this.items.ElementAt(groupPosition);
            CommonBet.EventItem eventItem = item.Value.Events[childPosition];

            BetStatus betStatus = eventItem.Status;
            Color textColor;

            // Win, MoneyBack and Loss map to resource colours, and any other status uses black
            // text. The same status also picks the row background further down.
            switch (betStatus)
            {
                case BetStatus.Win:
                    textColor = ((Context)this.context).Resources.GetColor(Resource.Color.win);
                    break;
                case BetStatus.MoneyBack:
                    textColor = ((Context)this.context).Resources.GetColor(Resource.Color.money_back);
                    break;
                case BetStatus.Loss:
                    textColor = ((Context)this.context).Resources.GetColor(Resource.Color.loss);
                    break;
                default:
                    textColor = Color.Black;
                    break;
            }

            if (view == null) 
                view = this.context.LayoutInflater.Inflate(Resource.Layout.payment_row_child_sport_event, null);

            var txtDateTime = view.FindViewById<TextView>(Resource.Id.txtDateTime);
            // Same two-digit day.month form as the group row.
            txtDateTime.Text = string.Format("{0}.{1}", eventItem.Date.Day.ToString("D2"), eventItem.Date.Month.ToString("D2"));
            var lblInPlay = view.FindViewById<TextView>(Resource.Id.lblInPlay1);
            // The in-play label shows only for live events.
            lblInPlay.Visibility = eventItem.IsLive ? ViewStates.Visible : ViewStates.Gone;

            var txtTime = view.FindViewById<TextView>(Resource.Id.txtTime);
            txtTime.Text = string.Format("TIME_FORMAT", eventItem.Date.Hour.ToString("D2"), eventItem.Date.Minute.ToString("D2"));

            var txtChampionship = view.FindViewById<TextView>(Resource.Id.txtChampionship);
            txtChampionship.Text = eventItem.ChampionshipName;

            var txtEventName = view.FindViewById<TextView>(Resource.Id.txtEventName);
            txtEventName.Text = eventItem.Name;

            var txtSymbol = view.FindViewById<TextView>(Resource.Id.txtSymbol);
            txtSymbol.Text = eventItem.Symbol;

            var txtCoeff = view.FindViewById<TextView>(Resource.Id.txtCoeff);
            if (eventItem.Coefficient != 0)
                txtCoeff.Text = (eventItem.Coefficient).ToString();
            else
                txtCoeff.Text = "";

            var layoutResult = view.FindViewById<LinearLayout>(Resource.Id.layoutResult);
            var txtResult = view.FindViewById<TextView>(Resource.Id.lblResult);
            txtResult.SetTextColor(textColor);
            // A blank or whitespace Result hides the whole result layout; otherwise the text is
            // shown in the status colour.
            if (string.IsNullOrWhiteSpace(eventItem.Result))
                layoutResult.Visibility = ViewStates.Gone;
            else
            {
                layoutResult.Visibility = ViewStates.Visible;
                txtResult.Text = eventItem.Result;
            }

            var txtIntermediateResult = view.FindViewById<TextView>(Resource.Id.lblIntermediateResult);
            txtIntermediateResult.SetTextColor(textColor);

            // The intermediate result is trimmed before display and hidden when blank.
            if (string.IsNullOrWhiteSpace(eventItem.IntermediateResult))
                txtIntermediateResult.Visibility = ViewStates.Gone;
            else
            {
                txtIntermediateResult.Visibility = ViewStates.Visible;
                txtIntermediateResult.Text = eventItem.IntermediateResult.Trim();
            }

            // Settled statuses get a coupon drawable. Other statuses reset to plain white, which
            // also clears a drawable left on a recycled row.
            switch (betStatus)
            {
                case BetStatus.Win:
                    view.SetBackgroundResource(Resource.Drawable.WinningCoupon);
                    break;
                case BetStatus.MoneyBack:
                    view.SetBackgroundResource(Resource.Drawable.PartialWinningCoupon);
                    break;
                case BetStatus.Loss:
                    view.SetBackgroundResource(Resource.Drawable.LosingCoupon);
                    break;
                default:
                    view.SetBackgroundColor(Color.White);
                    break;
            }

            return view;
        }
    }
}
