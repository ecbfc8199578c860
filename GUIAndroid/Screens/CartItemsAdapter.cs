/*
 * Builds each cart row from a hybrid cart item. It reuses the recycled row or inflates a new one,
 * and wires the delete button to the base adapter's delete event, with the item key carried in the
 * button's tag. It alternates the row background by position and leaves the remaining fields to
 * CartItemPresenter.
 */
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using GUIAndroid.Screens.Cart;
using Core.BL.HybridCart;

namespace GUIAndroid.Screens
{
    public class CartItemsAdapter : CommonCartItemsAdapter<HybridCartItem>
    {
        public CartItemsAdapter(Activity context, List<HybridCartItem> items) : base(context, items)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = items.ElementAt(position);

            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.CartItemLayout, null);
            }

            var button = view.FindViewById<ImageButton>(Resource.Id.clearItemButton);

            // Detaching before attaching keeps a recycled row from collecting handlers, so one tap
            // raises ItemDeleteRequested once.
            button.Click -= OnDeleteButtonClicked;
            button.Click += OnDeleteButtonClicked;
            button.Tag = item.Key;

            // Even positions (0, 2, 4) get the white ticket background and odd ones get the grey.
            view.SetBackgroundResource(position % 2 == 0
                ? Resource.Drawable.shopping_ticket_white_background
                : Resource.Drawable.shopping_ticket_grey_background);

            CartItemPresenter.AdjustCartItemInfo(context,
                new CartItemPresenter.CommonCartItemDescription<HybridCartItem> { IsVip = IsVIP, CartItem = item },
                new CartItemView(view));

            return view;
        }
    }
}
