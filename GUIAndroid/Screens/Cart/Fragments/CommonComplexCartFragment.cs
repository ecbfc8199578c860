/*
 * Base fragment for a cart screen where one stake applies to a single combined bet, the
 * HybridCartSystem that each subclass supplies along with its layout and checkout type. Typing a
 * stake writes it into that item's Sum, Bonus or PotentialWin, depending on the payment type
 * picked in the spinner. The presenter then pushes coefficients, hints and placeholders back
 * through the interface methods at the end. Checkout checks the stake against MaximumBet, with the
 * rule reversed for VIP, before passing parameters to the hosting CommonCartEditCheckout activity.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using Core;
using Core.BL.HybridCart;
using Core.BL.Managers;
using static GUIAndroid.Screens.CartItemPresenter;
using System;
using System.Collections.Generic;

namespace GUIAndroid.Screens.Cart.Fragments
{
    /// <summary>
    /// Subclasses implement the three abstract members. Both presenter view interfaces are
    /// implemented so CartItemPresenter can write text straight into this fragment's widgets.
    /// </summary>
    public abstract class CommonComplexCartFragment : CommonCartFragment, CartItemPresenter.ICartSystemView, CartItemPresenter.ICommonCartItemView
    {
        protected ListView lv;
        protected CommonCartItemsAdapter<HybridCartItem> adapter;
        protected EditText etComplexSum;
        protected TextView tvExpressOveralCoefficientValue;
        protected TextView tvExpressMaxBet;
        protected TextView tvOdinarsDescription;
        protected TextInputLayout tilPlaceholder;
        protected Spinner spinnerBetType;

        /// <summary>
        /// Called again on every refresh, validation and text change rather than cached. It may
        /// return null, so callers use null checks or ?.
        /// </summary>
        protected abstract HybridCartSystem GetComplexItem();

        protected abstract int GetLayoutId();

        protected abstract HybridCart.BetType GetCheckoutType();

        /// <summary>
        /// Returns the refresh commands for cashier recalculation and cart item deletion as this
        /// fragment's receiver actions.
        /// </summary>
        public override List<string> GetReceiverActions()
        {
            return new List<string>()
            {
                RefreshService.BuildCommandString(Core.BL.Common.RefreshableItems.CashierRecalculate),
                RefreshService.BuildCommandString(Core.BL.Common.RefreshableItems.CartDeleteItem),
            };
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            // Built here, before OnCreateView binds it to the ListView, so lv.Adapter is never set
            // to null. It starts empty and is filled in UpdateData.
            adapter = new CartItemsAdapter(Activity, new List<HybridCartItem>());
            adapter.ItemDeleteRequested += DeleteCartItemRequested;
        }

        /// <summary>
        /// Deletion is delegated to the host activity and only happens when that activity is a
        /// CommonCartEditCheckout.
        /// </summary>
        private async void DeleteCartItemRequested(object sender, string id)
        {
            if (Activity as CommonCartEditCheckout is CommonCartEditCheckout checkout)
                await checkout.DeleteCartItem(id);
            else
                return;
        }

        /// <summary>
        /// Checks run in order: parse, limit, then checkout. Example with MaximumBet 100: a non-VIP
        /// stake of 150 shows the too-high error, while a VIP stake of 50 shows the VIP limit
        /// message, since VIP stakes must not be below the maximum.
        /// </summary>
        protected virtual void OnCheckoutClicked(object sender, EventArgs e)
        {
            if (!Core.Utils.Utils.CurrencyStringToDecimal(etComplexSum.Text, out decimal value))
            {
                AdjustErrorMessage(GetString(Resource.String.txt_error_incorrect_value));
                return;
            }

            if(!IsVip)
            {
                if (value > GetComplexItem()?.MaximumBet)
                {
                    AdjustErrorMessage(GetString(Resource.String.txt_error_too_high_sum));
                    return;
                }
            }

            if (IsVip)
            {
                if (value < GetComplexItem()?.MaximumBet)
                {
                    AdjustErrorMessage(GetString(Resource.String.vip_bet_limit_exceeded_text));
                    return;
                }
            }

            (Activity as CommonCartEditCheckout).DoCartCheckout(new HybridCartManager.CheckoutParameters()
            {
                CheckoutType = GetCheckoutType(),
                VIP = (Activity as CommonCartEditCheckout).IsVIP,
                ClearCartAfterCheckout = (Activity as CommonCartEditCheckout).ClearCartAfterCheckout
            });
        }

        /// <summary>
        /// List order is significant: SpinnerBetType_ItemSelected maps positions 0, 1 and 2 to Bet,
        /// Won and Bonus. The Bonus entry, and so position 2, exists only when the bonus balance is
        /// above zero.
        /// </summary>
        protected void InitBetTypeSelector()
        {
            var betTypes = new List<string>();
            betTypes.Add(GetString(Resource.String.txt_bet_type_bet));
            betTypes.Add(GetString(Resource.String.txt_bet_type_won));

            if (Core.BL.Managers.AuthorizationManager.accountInfo.Balance.Bonus > decimal.Zero)
                betTypes.Add(GetString(Resource.String.txt_bet_type_bonus));

            // This local adapter is separate from the cart list adapter field of the same name.
            var adapter = new ArrayAdapter<string>(Context, Android.Resource.Layout.SimpleSpinnerItem, betTypes);
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleDropDownItem1Line);
            spinnerBetType.Adapter = adapter;

            spinnerBetType.ItemSelected += SpinnerBetType_ItemSelected;
        }

        private void SpinnerBetType_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var position = e.Position;

            // Any position outside 0–2 falls back to Bet.
            var betType = BetPamentTypes.Bet;

            switch (position)
            {
                case 0:
                    betType = BetPamentTypes.Bet;
                    break;
                case 1:
                    betType = BetPamentTypes.Won;
                    break;
                case 2:
                    betType = BetPamentTypes.Bonus;
                    break;
            }

            // The item's bet type changes first, so the presenter reads the new type when it
            // rebuilds the system info.
            GetComplexItem()?.SwitchBetType(betType);

            CartItemPresenter.AdjustCartSystemInfo(Context, new CommonCartItemDescription<HybridCartSystem> { IsVip = IsVip ,CartItem = GetComplexItem(), Currency = CurrencySymbol }, this);
        }

        /// <summary>
        /// tvHint, tvError and btnCheckout are not declared here and come from the base fragment.
        /// Each is assigned before OnViewCreated and UpdateData use it.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = inflater.Inflate(GetLayoutId(), container, false);

            lv = view.FindViewById<ListView>(Resource.Id.lv);
            lv.Adapter = adapter;

            tvHint = view.FindViewById<TextView>(Resource.Id.tvHint);
            etComplexSum = view.FindViewById<EditText>(Resource.Id.etSum);
            tilPlaceholder = view.FindViewById<TextInputLayout>(Resource.Id.tilSum);
            etComplexSum.AfterTextChanged += EtSum_AfterTextChanged;

            tvOdinarsDescription = view.FindViewById<TextView>(Resource.Id.tvOrdinarCommonsum);
            tvExpressOveralCoefficientValue = view.FindViewById<TextView>(Resource.Id.tvExpressOverallCoefficient);

            tvExpressMaxBet = view.FindViewById<TextView>(Resource.Id.tvExpressMaxBet);
            tvError = view.FindViewById<TextView>(Resource.Id.tvError);
            spinnerBetType = view.FindViewById<Spinner>(Resource.Id.spinner_bet_type);

            btnCheckout = view.FindViewById<Button>(Resource.Id.btnCheckout);
            btnCheckout.Click += OnCheckoutClicked;

            return view;
        }

        /// <summary>
        /// The parsed stake goes to one field, chosen by item.BetType. For example, with type Won,
        /// typing 25 sets PotentialWin to 25 and leaves Sum and Bonus untouched. Text that doesn't
        /// parse clears all three fields. The hint and button are refreshed even when the item is
        /// null.
        /// </summary>
        private void EtSum_AfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            var item = GetComplexItem();

            if (item != null)
            {
                if (Core.Utils.Utils.CurrencyStringToDecimal(etComplexSum.Text, out decimal value))
                {
                    var betType = item.BetType;

                    switch (betType)
                    {
                        case Core.BL.HybridCart.BetPamentTypes.Bet:
                            item.Sum = value;
                            break;
                        case Core.BL.HybridCart.BetPamentTypes.Bonus:
                            item.Bonus = value;
                            break;
                        case Core.BL.HybridCart.BetPamentTypes.Won:
                            item.PotentialWin = value;
                            break;
                    }
                }
                else
                {
                    item.Sum = null;
                    item.PotentialWin = null;
                    item.Bonus = null;
                }
            }

            CartItemPresenter.AdjustCartItemHint(etComplexSum.Context, new CommonCartItemDescription<HybridCartSystem> { IsVip = IsVip, CartItem = GetComplexItem(), Currency = CurrencySymbol }, this);

            AdjustCheckoutButtonAvailability();
        }

        /// <summary>
        /// Runs after OnCreateView has bound the widgets. The spinner is initialised last, after
        /// the system info and button state are set.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            CartItemPresenter.AdjustCartSystemInfo(Context, new CommonCartItemDescription<HybridCartSystem> { IsVip = IsVip ,CartItem = GetComplexItem(), Currency = CurrencySymbol }, this);

            AdjustCheckoutButtonAvailability();

            InitBetTypeSelector();
        }

        public override void UpdateData()
        {
            base.UpdateData();

            // Without this guard, a refresh arriving while the fragment is detached would touch
            // view fields that may not be bound.
            if (!IsAdded)
                return;

            // Reloads the list from the current cart. If there is no cart, the list receives null.
            adapter.SetData(HybridCartManager.CurrentCart?.Items);

            CartItemPresenter.AdjustCartItemHint(etComplexSum.Context, new CommonCartItemDescription<HybridCartSystem>() { IsVip = IsVip, CartItem = GetComplexItem(), Currency = CurrencySymbol }, this);

            adapter.NotifyDataSetChanged();

            AdjustCheckoutButtonAvailability();
        }

        /// <summary>
        /// Non-VIP stakes must lie in MinBetLine..MaximumBet inclusive. With a minimum of 10 and a
        /// maximum of 100, stakes of 10 and 100 enable the button, but 5 and 101 do not.
        /// </summary>
        public override void AdjustCheckoutButtonAvailability()
        {
            if(!IsVip)
            {
                var item = GetComplexItem();
                btnCheckout.Text = GetString(Resource.String.txt_complex_checkout);

                btnCheckout.Enabled = item == null ? false : Core.Utils.Utils.CurrencyStringToDecimal(etComplexSum.Text, out decimal value) && value >= Core.BL.Managers.AuthorizationManager.accountInfo.MinBetLine && value <= item.MaximumBet;
                return;
            }

            if (IsVip)
            {
                var item = GetComplexItem();
                btnCheckout.Text = GetString(Resource.String.txt_complex_checkout);

                // VIP stakes must be positive and strictly above MaximumBet, so with a maximum of
                // 100, a stake of 100 leaves the button disabled. A null item always disables it.
                btnCheckout.Enabled = item == null ? false : Core.Utils.Utils.CurrencyStringToDecimal(etComplexSum.Text, out decimal value) && value > 0 && value > item.MaximumBet;
                return;
            }
        }

        #region ICartSystemView implementation
        /// <summary>
        /// The system name is not displayed on this screen.
        /// </summary>
        void CartItemPresenter.ICartSystemView.SetSystemName(string name) { }

        /// <summary>
        /// Virtual so subclasses that show system variants can override this no-op.
        /// </summary>
        public virtual void SetSystemVariants(string variants) { }
        #endregion

        #region ICommonCartItemView implementation

        void CartItemPresenter.ICommonCartItemView.SetCoefficient(Java.Lang.ICharSequence coefficient)
        {
            // The coefficient is set as formatted text, which keeps any spans the presenter built.
            tvExpressOveralCoefficientValue.TextFormatted = coefficient;
        }

        void CartItemPresenter.ICommonCartItemView.SetSum(string sum)
        {
            // Setting the text fires EtSum_AfterTextChanged, which writes the value back into the
            // item and refreshes the button.
            etComplexSum.Text = sum;
        }

        void CartItemPresenter.ICommonCartItemView.SetBetHint(Java.Lang.ICharSequence hint)
        {
            tvExpressMaxBet.TextFormatted = hint;
        }

        void CartItemPresenter.ICommonCartItemView.SetBetPlaceholder(string placeholder)
        {
            // The placeholder goes on the TextInputLayout, not the EditText, so it shows as the
            // floating label.
            tilPlaceholder.Hint = placeholder;
        }

        /// <summary>
        /// The bet type title is not displayed; the spinner shows the current type instead.
        /// </summary>
        void CartItemPresenter.ICommonCartItemView.SetBetTypeTitle(string title)
        {
        }
        #endregion
    }
}
