namespace Core.Resources
{
	/// <summary>
	/// Texts and keys of the bet slip, checkout, toto, account and money screens.
	/// </summary>
	public static partial class Strings
	{
		public const string commonColon = ": ";
		public const string commonScreenClose = "Screen closed";
		public const string financesBalance = "F2";
		public const string paramCommonPaymentSystem = "CommonPaymentSystem";
		public const string paramCommonPaymentSystemName = "CommonPaymentSystemName";
		public const string paramWithdrawOpsLimit = "WithdrawOpsLimit";
	}
}
