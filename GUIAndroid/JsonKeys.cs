namespace GUIAndroid
{
	/// <summary>
	/// Keys of a created deposit request: the query parameters of the payment deep link, the intent
	/// extras and the saved state of DepositRequestCreated.
	/// </summary>
	public static class JsonKeys
	{
		public const string RequestDate = "RequestDate";
		public const string Sum = "Sum";
		public const string RequestId = "RequestId";
	}
}
