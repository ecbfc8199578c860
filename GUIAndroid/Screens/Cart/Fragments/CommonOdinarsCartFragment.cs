/*
 * Rebuilds a list of editable rows, one for each item in the current hybrid cart, each time
 * UpdateData runs. Old row views are detached and disposed and cartItemViews is cleared before new
 * rows are inflated. Each row has a delete button, a payment-type spinner and an amount field.
 * Their handlers write changes back to the cart item, refresh the row through CartItemPresenter
 * and recheck the checkout button. Derived classes must assign llOdinars before UpdateData runs
 * past the IsAdded check.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using Core.BL.HybridCart;
using Core.BL.Managers;
using System.Linq;

namespace GUIAndroid.Screens.Cart.Fragments
{
    public abstract class CommonOdinarsCartFragment : CommonCartFragment
    {
        /// <summary>
        /// Holds one CartItemView per row, in the same order as the rows in llOdinars, and is
        /// refilled on every rebuild.
        /// </summary>
        protected List<CartItemView> cartItemViews = new List<CartItemView>();
        protected LinearLayout llOdinars;

        protected abstract bool IsValidItemSum(HybridCartItem item);

        public override void UpdateData()
        {
            base.UpdateData();

            // Stops here when the fragment is not attached, because GetString and Activity are
            // used below.
            if (!IsAdded)
            {
                return;
            }

            // Children are copied out first so they can still be disposed after RemoveAllViews
            // detaches them.
            View[] views = new View[llOdinars.ChildCount];

            for (int i = 0; i < views.Length; i++)
            {
                views[i] = llOdinars.GetChildAt(i);
            }

            llOdinars.RemoveAllViews();

            for (int i = 0; i < views.Length; i++)
            {
                views[i].Dispose();
            }

            cartItemViews.Clear();

            // Spinner positions stand for payment types: 0 is Bet, 1 is Won and 2 is Bonus. The
            // third entry exists only while the bonus balance is above zero.
            var items = new List<string>
            {
                GetString(Resource.String.cart_wallet_main),
                GetString(Resource.String.bonus_account)
            };

            if (AuthorizationManager.accountInfo.Balance.Bonus > 0)
            {
                items.Add(GetString(Resource.String.stake_bonus));
            }

            int rowIndex = 0;

            HybridCart hybridCart = HybridCartManager.CurrentCart;

            List<HybridCartItem> result = hybridCart?.Items;

            if (result != null)
            {
                foreach (var cartItem in HybridCartManager.CurrentCart.Items.ToList())
                {
                    // Incremented before use, so the first row gets index 1.
                    rowIndex++;

                    View view = Activity.LayoutInflater.Inflate(Resource.Layout.item_cart_edit, null);

                    var ctv = new CartItemView(view);

                    cartItemViews.Add(ctv);

                    ImageButton btnDeleteItem = view.FindViewById<ImageButton>(Resource.Id.ibt_delete);
                    // The item key travels in the Tag so the click handler knows which item to
                    // delete.
                    btnDeleteItem.Tag = cartItem.Key;
                    btnDeleteItem.Click += async (sender, e) =>
                    {
                        string tag = sender is ImageButton ? (string) ((ImageButton) sender).Tag : null;
                        try
                        {
                            // The button stays disabled while the delete is awaited, which blocks
                            // repeated taps. The finally block re-enables it even if the delete
                            // throws.
                            btnDeleteItem.Enabled = false;
                            await (Activity as CommonCartEditCheckout).DeleteCartItem(tag);
                        }
                        finally
                        {
                            btnDeleteItem.Enabled = true;
                        }
                    };

                    ArrayAdapter<string> adapter =
                        new ArrayAdapter<string>(Context, Android.Resource.Layout.SimpleSpinnerItem, items);
                    adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleDropDownItem1Line);

                    Spinner spType = view.FindViewById<Spinner>(Resource.Id.sType);
                    spType.Adapter = adapter;

                    var betType = cartItem.BetType;

                    var typeId = 0;
                    switch (betType)
                    {
                        case BetPamentTypes.Bet:
                            typeId = 0;
                            break;
                        case BetPamentTypes.Won:
                            typeId = 1;
                            break;
                        case BetPamentTypes.Bonus:
                            typeId = 2;
                            break;
                    }

                    // Falls back to position 0 when the item's type has no entry. For example,
                    // with a bonus balance of 0, items.Count is 2, so a Bonus item (typeId 2)
                    // shows position 0.
                    spType.SetSelection(typeId < items.Count ? typeId : 0);

                    // A selection switches the item's bet type and redraws the row info. Any
                    // position other than 0, 1 or 2 is treated as Bet.
                    spType.ItemSelected += (a, d) =>
                    {
                        var position = d.Position;

                        BetPamentTypes type = BetPamentTypes.Bet;

                        switch (position)
                        {
                            case 0:
                                type = BetPamentTypes.Bet;
                                break;
                            case 1:
                                type = BetPamentTypes.Won;
                                break;
                            case 2:
                                type = BetPamentTypes.Bonus;
                                break;
                        }

                        cartItem.SwitchBetType(type);
                        
                        CartItemPresenter.AdjustCartItemInfo(Context,
                            new CartItemPresenter.CommonCartItemDescription<HybridCartItem>()
                            {
                                IsVip = IsVip,
                                CartItem = cartItem,
                                Currency = CurrencySymbol
                            }, ctv);
                    };

                    EditText wintv = view.FindViewById<EditText>(Resource.Id.twin);
                    wintv.Tag = cartItem.Key;
                    wintv.AfterTextChanged += (a, d) =>
                    {
                        EditText tw = (EditText) a;

                        // The item is looked up again by the key in the Tag, against the cart as
                        // it is at edit time. If the item is gone, the edit is ignored.
                        HybridCartItem item =
                            HybridCartManager.CurrentCart?.Items?.FirstOrDefault(it => it.Key == (string) tw.Tag);

                        if (item == null)
                        {
                            return;
                        }

                        Decimal dec;
                        // A parsed value goes to the field that matches the bet type: Bet to Sum,
                        // Bonus to Bonus, Won to PotentialWin. Text that does not parse, such as
                        // an empty field, clears all three fields.
                        if (Decimal.TryParse(tw.Text, out dec))
                        {
                            switch (item.BetType)
                            {
                                case BetPamentTypes.Bet:
                                    item.Sum = dec;
                                    break;
                                case BetPamentTypes.Bonus:
                                    item.Bonus = dec;
                                    break;
                                case BetPamentTypes.Won:
                                    item.PotentialWin = dec;
                                    break;
                            }
                        }
                        else
                        {
                            item.Sum = null;
                            item.Bonus = null;
                            item.PotentialWin = null;
                        }

                        CartItemPresenter.AdjustCartItemHint(tw.Context,
                            new CartItemPresenter.CommonCartItemDescription<HybridCartItem>()
                            {
                                IsVip = IsVip,
                                CartItem = cartItem,
                                Currency = CurrencySymbol
                            }, ctv);
                        // The checkout button is re-evaluated after every keystroke, so its state
                        // follows the entered amounts.
                        AdjustCheckoutButtonAvailability();
                    };

                    // Fills the row from the item's current state before the row is shown.
                    CartItemPresenter.AdjustCartItemInfo(Context,
                        new CartItemPresenter.CommonCartItemDescription<HybridCartItem>()
                        {
                            IsVip = IsVip,
                            CartItem = cartItem,
                            Currency = CurrencySymbol
                        }, ctv);

                    // Rows alternate backgrounds: rows 1 and 3 get the odd drawable, rows 2 and 4
                    // the even one.
                    view.SetBackgroundResource(rowIndex%2 == 0
                        ? Resource.Drawable.table_row_back_v2_even_rect
                        : Resource.Drawable.table_row_back_v2_odd_rect);

                    llOdinars.AddView(view);
                }
            }

            // Also runs when the cart or its item list is null, so the button state still reflects
            // the emptied list.
            AdjustCheckoutButtonAvailability();
        }
    }
}
