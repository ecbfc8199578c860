/*
 * Adapts checked-out hybrid cart items to list rows. The constructor looks up the currency symbol
 * for the current language and account, then copies each bet's amounts onto the matching item.
 * GetView fills the row's text and shows or hides its fields from those amounts.
 * GetBackgroundColor maps a checkout state to a row tint.
 */
using System.Linq;

using Android.App;
using Android.Views;
using Android.Widget;
using Core.BL;
using Core.BL.HybridCart;
using Core.BL.Managers;
using Core.DL;

namespace GUIAndroid.Screens
{
    public class CheckoutedItemsAdapter : CommonCartItemsAdapter<HybridCartItem>
    {
        /// <summary>
        /// Set once in the constructor and passed as the currency argument when the cash and
        /// potential-win amounts are formatted.
        /// </summary>
        private readonly string _currency;

        public CheckoutedItemsAdapter(Activity context, HybridCartItem[] items, HybridCardOutBet[] hybridCardOutBet)
            : base(context, items)
        {

            Core.Utils.Utils.TryGetCurrencySymbolByCode(LanguageMapper.CurrentLanguage,
                AuthorizationManager.accountInfo.IdType, out _currency);

            // A null bet array leaves every item as given, and a bet with no matching item is
            // skipped.
            if (hybridCardOutBet != null)
            {
                foreach (var bet in hybridCardOutBet)
                {
                    // The key is EventId and PosId joined by a hyphen, so EventId 12 and PosId 3
                    // give "12-3". Only the first match is updated, so if two items share a key,
                    // only one of them gets the bet.
                    var item = items.FirstOrDefault(a => string.Format("{0}-{1}", a.EventId, a.PosId) == bet.Item);

                    if (item != null)
                    {
                        // Bonus-type items take BonusSum into Bonus, and all other items take the
                        // bet's Sum.
                        if (item.BetType == BetPamentTypes.Bonus)
                        {
                            item.Bonus = bet.BonusSum;
                        }
                        else
                        {
                            item.Sum = bet.Sum;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Accepted gives light green, Declined gives light red, and any other state gives light
        /// yellow, all fully opaque.
        /// </summary>
        public static Android.Graphics.Color GetBackgroundColor(CheckoutState state)
        {
            switch (state)
            {
                case CheckoutState.Accepted:
                    return Android.Graphics.Color.Argb(255, 196, 255, 189);
                case CheckoutState.Declined:
                    return Android.Graphics.Color.Argb(255, 251, 207, 204);
                default:
                    return Android.Graphics.Color.Argb(255, 255, 251, 208);
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = items.ElementAt(position);

            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.CartCheckoutedItemLayout, null);
            }

            // Each wrapper returned by FindViewById is disposed at the end of its using block,
            // once its values are set.
            using (var champTextView = view.FindViewById<TextView>(Resource.Id.champNameTextView))
            {
                champTextView.Text = item.ChampName;
                // The championship line is hidden when the name is null, empty or whitespace.
                champTextView.Visibility = string.IsNullOrWhiteSpace(item.ChampName) ? ViewStates.Gone : ViewStates.Visible;
            }

            using (var eventTextView = view.FindViewById<TextView>(Resource.Id.eventNameTextView))
            {
                eventTextView.Text = item.EventName;
            }

            using (var coefTextView = view.FindViewById<TextView>(Resource.Id.oddTextView))
            {
                coefTextView.Text = item.Coefficient.ToString();
            }

            using (var betNameTextView = view.FindViewById<TextView>(Resource.Id.betNameTextView))
            {
                betNameTextView.Text = item.Symbol;
            }

            using (var betAmountTextView = view.FindViewById<TextView>(Resource.Id.betAmountTextView))
            {
                // The amount label and the cash field show when Sum or a positive Bonus is set; the
                // bonus field only when Sum is set.
                betAmountTextView.Visibility = item.Sum != null || item.Bonus > 0 ? ViewStates.Visible : ViewStates.Gone;
            }

            using (var cashTextView = view.FindViewById<TextView>(Resource.Id.checkedCashTextView))
            {
                cashTextView.Visibility = item.Sum != null || item.Bonus > 0 ? ViewStates.Visible : ViewStates.Gone;
                // A positive Bonus picks the first format with only the bonus amount. Otherwise
                // the second format is used with Sum and the currency. A null Sum shows as an
                // empty amount, because string.Format renders null arguments as empty.
                cashTextView.Text = item != null && item.Bonus > 0
                    ? string.Format(global::i.a(5034), item.Bonus?.ToString(global::i.a(4309)))
                    : string.Format(global::i.a(21268), item.Sum?.ToString(global::i.a(4309)), _currency);
            }

            using (var bonusTextView = view.FindViewById<TextView>(Resource.Id.checkedBonusTextView))
            {
                bonusTextView.Visibility = item.Sum != null ? ViewStates.Visible : ViewStates.Gone;
            }

            using (var potentialWinTextView = view.FindViewById<TextView>(Resource.Id.checkedPotentialWinTextView))
            {
                // The text is still formatted when PotentialWin is null, but the field is hidden
                // in that case.
                potentialWinTextView.Visibility = item.PotentialWin == null ? ViewStates.Gone : ViewStates.Visible;
                potentialWinTextView.Text = string.Format(global::i.a(21268),
                    item.PotentialWin?.ToString(global::i.a(4309)), _currency);
            }

            using (var liveIndicator = view.FindViewById<TextView>(Resource.Id.checkedLiveIndicatorTextView))
            {
                // IsLive is numeric, and any nonzero value shows the live marker.
                liveIndicator.Visibility = item.IsLive != 0 ? ViewStates.Visible : ViewStates.Gone;
            }

            return view;
        }
    }
}
