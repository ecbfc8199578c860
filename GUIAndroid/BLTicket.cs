namespace GUIAndroid
{
	/// <summary>
	/// Formats of the toto ticket amounts.
	/// </summary>
	public static class BLTicket
	{
		/// <summary>
		/// Whole amounts with digit grouping (jackpot, pool).
		/// </summary>
		public const string FormatGrouping = "#,0";
	}
}
