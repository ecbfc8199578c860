namespace GUIAndroid
{
	/// <summary>
	/// Status of the event of a cart item (HybridCartItem.EventStatus); 0 is active, as HybridCartItem.IsActive reads it.
	/// </summary>
	public enum EventStatuses
	{
		eActive = 0,
		eBlocked = 1,
		eInactive = 2
	}
}
