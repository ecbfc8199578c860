namespace GUIAndroid
{
	/// <summary>
	/// Names in the forms the server builds: the error key that belongs to no field, and the
	/// club-membership field, its promo-code field and the value that turns the club on.
	/// </summary>
	public static class PaymentSystemsConstants
	{
		public const string GENERAL_ERROR_KEY = "general";
		public const string USER_MYCLUB_CODE = "myclub";
		public const string USER_MYCLUB_PROMO = "myclub_promo";
		public const string USER_MYCLUB_ENABLED = "1";
	}
}
