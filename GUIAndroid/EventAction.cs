namespace GUIAndroid
{
	/// <summary>
	/// Local broadcast actions of the cart screens.
	/// </summary>
	public static class EventAction
	{
		public const string ACTION_CHECKOUT_COMPLETE = AppConstants.ACTION_CHECKOUTINGCOMPLETED;
		public const string ACTION_CART_ITEMS_UPDATED = "com.beltetra.full.cart.ITEMS_UPDATED";
	}
}
