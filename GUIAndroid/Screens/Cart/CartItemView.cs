/*
 * Binds one cart entry's child widgets to the two view interfaces a cart item presenter drives, so
 * the presenter pushes championship, event, live flag, message, symbol, hint, coefficient and
 * stake values straight into widget text, color and visibility. The constructor looks up every
 * widget once from the supplied row view, and each setter that touches a widget first checks it
 * for null, so a row layout lacking a widget silently ignores that call instead of throwing. No
 * state is kept beyond the widget references, so after construction the setters may be called in
 * any order and repeatedly.
 */
using Android.Graphics;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using Java.Lang;

using CoreUtils = Core.Utils.Utils;

namespace GUIAndroid.Screens.Cart
{
    public class CartItemView : CartItemPresenter.ICartItemView, CartItemPresenter.ICommonCartItemView
    {
        private TextView championship;
        private TextView betHint;
        private TextView eventName;
        private EditText bet;
        private TextView coefficient;
        private TextView isLive;
        private TextView message;
        private TextView symbol;

        private ImageView _cartCommonImage;
        private TextInputLayout _cartTextLayout;

        /// <summary>
        /// Resolves each child widget by resource id from the given row view; a lookup that finds
        /// nothing leaves its field null, which is what the null checks in the setters guard
        /// against.
        /// </summary>
        public CartItemView(View view)
        {
            championship = view.FindViewById<TextView>(2131493043);
            eventName = view.FindViewById<TextView>(2131493174);
            bet = view.FindViewById<EditText>(2131493188);
            coefficient = view.FindViewById<TextView>(2131493121);
            betHint = view.FindViewById<TextView>(2131493187);
            isLive = view.FindViewById<TextView>(2131493175);
            message = view.FindViewById<TextView>(2131493180);
            symbol = view.FindViewById<TextView>(2131493173);
            _cartCommonImage = view.FindViewById<ImageView>(2131493179);
            _cartTextLayout = view.FindViewById<TextInputLayout>(2131493182);
        }

        void CartItemPresenter.ICartItemView.SetChampionship(string name)
        {
            if (championship != null)
            {
                championship.Text = name;
            }
        }
        /// <summary>
        /// Only the three header labels follow the flag; the stake field, coefficient, symbol and
        /// message keep whatever enabled state they already had.
        /// </summary>
        void CartItemPresenter.ICartItemView.SetEnabled(bool isEnabled)
        {
            if (championship != null)
            {
                championship.Enabled = isEnabled;
            }
            if (eventName != null)
            {
                eventName.Enabled = isEnabled;
            }
            if (isLive != null)
            {
                isLive.Enabled = isEnabled;
            }
        }
        void CartItemPresenter.ICartItemView.SetEventName(string name)
        {
            if (eventName != null)
            {
                eventName.Text = name;
            }
        }
        void CartItemPresenter.ICartItemView.SetIsLive(bool isLive)
        {
            if (this.isLive != null)
            {
                // Gone rather than Invisible removes the badge from layout, so neighbouring
                // widgets close the gap it leaves.
                this.isLive.Visibility = isLive ? ViewStates.Visible : ViewStates.Gone;
            }
        }
        void CartItemPresenter.ICartItemView.SetMessage(string message, Android.Graphics.Color color)
        {
            if (this.message != null)
            {
                this.message.Text = message;
                // A null, empty or whitespace text such as " " collapses the label, while the text
                // and color are still applied on every call.
                this.message.Visibility = string.IsNullOrWhiteSpace(message) ? ViewStates.Gone : ViewStates.Visible;
                this.message.SetTextColor(color);
            }
        }
        void CartItemPresenter.ICartItemView.SetOdinarsOnly(bool isOdinarsOnly)
        {
            if (this._cartCommonImage != null)
            {
                // The image is shown only when the flag is true and collapsed otherwise.
                this._cartCommonImage.Visibility = isOdinarsOnly ? ViewStates.Visible : ViewStates.Gone;
            }
        }
        void CartItemPresenter.ICartItemView.SetSymbol(string symbol, Android.Graphics.Color color)
        {
            if (this.symbol != null)
            {
                this.symbol.Text = symbol;
                this.symbol.SetTextColor(color);
            }
        }

        #region ICommonCartItemView implementations
        void CartItemPresenter.ICommonCartItemView.SetBetHint(ICharSequence hint)
        {
            if (this.betHint != null)
            {
                // TextFormatted keeps any span styling carried by the char sequence, which plain
                // Text would drop.
                this.betHint.TextFormatted = hint;
            }
        }
        void CartItemPresenter.ICommonCartItemView.SetBetPlaceholder(string placeholder)
        {
            // The placeholder goes to the floating-label layout when it exists and falls back to
            // the edit field's own hint only when the layout is absent, so it is never set in both
            // places.
            if (this._cartTextLayout != null)
            {
                this._cartTextLayout.Hint = placeholder;
            }
            else if (this.bet != null)
            {
                ((TextView)this.bet).Hint = placeholder;
            }
        }
        void CartItemPresenter.ICommonCartItemView.SetCoefficient(ICharSequence coefficient)
        {
            if (this.coefficient != null)
            {
                this.coefficient.TextFormatted = coefficient;
            }
        }
        void CartItemPresenter.ICommonCartItemView.SetBetTypeTitle(string title) { }
        void CartItemPresenter.ICommonCartItemView.SetSum(string sum)
        {
            if (this.bet != null)
            {
                ((TextView)this.bet).Text = sum;
            }
        }
        #endregion
    }
}
