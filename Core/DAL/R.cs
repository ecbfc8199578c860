namespace Core.DAL
{
	/// <summary>
	/// Keys of the account-documents replies read by AuthorizationManager (DAL).
	/// </summary>
	public static class R
	{
		public static class String
		{
			public const string jsonAttributeStatus = "Status";
			public const string jsonAttributeErrors = "Errors";
			public const string jsonAttributeIsCountryId = "IdCountry";
			public const string jsonAttributeCommentsValues = "Comments";
			public const string jsonAttributeDocTypesValues = "DocTypes";
		}
	}
}
