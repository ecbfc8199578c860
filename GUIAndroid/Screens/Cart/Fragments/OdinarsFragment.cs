/*
 * Cart tab for ORDINAR bets. It inflates its own layout, checks each cart item's stake, and
 * enables checkout only while the stakes pass that check. A click on checkout hands ORDINAR
 * checkout parameters to the hosting activity.
 */
using Android.Views;
using Android.OS;
using Android.Widget;
using Core.BL.HybridCart;
using Core.BL.Managers;
using System.Collections.Generic;
using MessageReceiver = Core.General.MessageReceiver;
using ReceiverCommand = Core.General.ReceiverCommand;
using System.Linq;

namespace GUIAndroid.Screens.Cart.Fragments
{
    public class OdinarsFragment : CommonOdinarsCartFragment
    {
        protected override bool IsValidItemSum(HybridCartItem item)
        {
			if (IsVip)
			{
				return item.Sum > item.MaximumBet;
			}

			// A stake that is not entered yet counts as valid, so an untouched item does not block
			// checkout.
			if (item.Sum == null)
			{
				return true;
			}

			// The stake must lie within the account minimum and the item maximum, inclusive. For
			// example, with minimum 10 and maximum 500, a stake of 50 passes and a stake of 5
			// fails.
			return AuthorizationManager.accountInfo.MinBetLine <= item.Sum && (item.Sum <= item.MaximumBet);
		}

		public override List<string> GetReceiverActions()
		{
			return new List<string> { ReceiverCommand.RateChanged, MessageReceiver.BET_COUNT_OVERBET };
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// The base call still runs, but this tab builds its own view from
			// fragment_cart_opened_odinars.
			base.OnCreateView(inflater, container, savedInstanceState);
			View view = inflater.Inflate(Resource.Layout.fragment_cart_opened_odinars, container, false);

			llOdinars = view.FindViewById<LinearLayout> (Resource.Id.llOdinars);
			tvError = view.FindViewById<TextView> (Resource.Id.tvError);
			btnCheckout = view.FindViewById<Button> (Resource.Id.btnCheckout);
			if (IsVip)
			{
				btnCheckout.Text = Activity.GetString (Resource.String.btnCheckout);
			}
			// The hosting activity must be a CommonCartEditCheckout; otherwise the as-casts yield
			// null when the button is clicked.
			btnCheckout.Click += (a, d) => 
			{
                (Activity as CommonCartEditCheckout).DoCartCheckout(new HybridCartManager.CheckoutParameters()
				{
					CheckoutType = HybridCart.BetType.ORDINAR, VIP = (Activity as CommonCartEditCheckout).IsVIP,
					ClearCartAfterCheckout = (Activity as CommonCartEditCheckout).ClearCartAfterCheckout
                });
			 };
			return view;
		
		}
		public override void AdjustCheckoutButtonAvailability()
		{
            // The button is enabled only if some item has a positive sum and no item fails
            // IsValidItemSum. A null cart or item list disables it, because both comparisons then
            // see null.
            btnCheckout.Enabled = HybridCartManager.CurrentCart?.Items?.Any(x => x.Sum > 0) == true
                  && HybridCartManager.CurrentCart?.Items?.Any(a => !IsValidItemSum(a)) == false;
		}
	}
}
