namespace Core.BL.Managers
{
	/// <summary>
	/// Codes of the BL errors AuthorizationManager.RenewTokenTaskAsync returns without calling the
	/// server; the same codes RenewTokenWithInfoTask gives: 0 when there is no token, 1 when it has
	/// expired.
	/// </summary>
	public enum BLErrorTypes
	{
		NoEventsForRenewToken = 0,
		TokenIsAlive = 1
	}
}
