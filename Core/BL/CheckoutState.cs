/*
 * Checkout states from NA (-1) to Warning (4); Success shares Accepted's value, 2.
 */
namespace Core.BL
{
	public enum CheckoutState
	{
		NA = -1,
		Pending,
		Accepted = 2,
		Declined,
		Success = Accepted,
		Warning = 4
	}
}
