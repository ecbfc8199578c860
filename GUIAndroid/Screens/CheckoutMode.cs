/*
 * Checkout modes numbered implicitly from Odinar at 0 to HybridCart at 4.
 */
namespace GUIAndroid.Screens
{
	public enum CheckoutMode
	{
		Odinar,
		Express,
		System,
		QuickBet,
		HybridCart
	}
}
