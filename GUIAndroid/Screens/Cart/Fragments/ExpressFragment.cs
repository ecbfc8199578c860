/*
 * Configures the shared complex cart fragment for express bets, using checkout type EXPRESS,
 * layout cart_express, and the cart system with Id 2 as its complex item. After each update, a
 * hint is shown while that system is absent.
 */
using System.Linq;
using Core.BL.HybridCart;
using Core.BL.Managers;

namespace GUIAndroid.Screens.Cart.Fragments
{
    public class ExpressFragment : CommonComplexCartFragment
    {
        protected override HybridCart.BetType GetCheckoutType()
        {
            return HybridCart.BetType.EXPRESS;
        }

        protected override int GetLayoutId()
        {
            return Resource.Layout.cart_express;
        }

        protected override HybridCartSystem GetComplexItem()
        {
            return HybridCartManager.CurrentCart?.Systems?.FirstOrDefault(a => a.Id == 2);
        }

        public override void UpdateData()
        {
            base.UpdateData();

            if (!IsAdded)
            {
                return;
            }

            // The hint disappears once the cart contains system Id 2.
            if (GetComplexItem() != null)
            {
                HideHint();
            }
            else
            {
                ShowHint(GetString(Resource.String.cart_express_info));
            }
        }
    }
}
