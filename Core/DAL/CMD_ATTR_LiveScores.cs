namespace Core.DAL
{
	/// <summary>
	/// JSON keys of the cart replies: status, common changes, cart timestamp, bonus and the
	/// checkout states (key and status of each request).
	/// </summary>
	public static class CMD_ATTR_LiveScores
	{
		public const string Status = "Status";
		public const string CommonChanges = "CommonChanges";
		public const string CurrentValue = "CurrentValue";
		public const string Bonus = "Bonus";
		public const string CheckoutStates = "CheckoutStates";
		public const string Key = "Key";
	}
}
