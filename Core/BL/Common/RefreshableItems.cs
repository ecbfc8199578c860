namespace Core.BL.Common
{
	/// <summary>
	/// Items the screens can be asked to refresh (RefreshService.BuildCommandString).
	/// </summary>
	public enum RefreshableItems
	{
		CashierRecalculate,
		CartDeleteItem
	}
}
