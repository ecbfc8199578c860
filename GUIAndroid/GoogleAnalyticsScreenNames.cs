namespace GUIAndroid
{
	/// <summary>
	/// Screen names sent to Google Analytics.
	/// </summary>
	public static class GoogleAnalyticsScreenNames
	{
		public const string Registration = "Registration";
		public const string HelpdeskUserBanned = "Helpdesk User Banned";
		public const string WithdrawProviders = "Withdraw Providers";
	}
}
