/*
 * Reply keys and API names live in two nested classes of const strings. AccountDetails appears in
 * both with the same value: once as a key read from a reply, and once as the name a parse error is
 * reported under.
 */
namespace Core.DAL
{
	/// <summary>
	/// Keys of the account-details, send-details and video-translation replies read by
	/// AuthorizationManager (DAL), and the names its parse errors are reported under.
	/// </summary>
	public static class ApiConstants
	{
		/// <summary>
		/// The values must match the reply's keys exactly as spelled, "Adress" included, or the
		/// lookup finds nothing.
		/// </summary>
		public static class Attributes
		{
			public const string Info = "Info";
			public const string MoreInfo = "MoreInfo";
			public const string AccountDetails = "AccountDetails";

			public const string Login = "Login";
			public const string FirstName = "FirstName";
			public const string SecondName = "SecondName";
			public const string LastName = "LastName";
			public const string IdCurrency = "IdCurrency";
			public const string Email = "Email";
			public const string IdCountry = "IdCountry";
			public const string City = "City";
			public const string Adress = "Adress";
			public const string Gender = "Gender";
			public const string SubscribedToNews = "SubscribedToNews";
			public const string IdLang = "IdLang";
			public const string PhonePass = "PhonePass";
			public const string Phone = "Phone";
			public const string IdDocType = "IdDocType";
			public const string SecondDocNumber = "SecondDocNumber";

			public const string Url = "Url";
			public const string Key = "Key";
			public const string Hash = "Hash";
			public const string Type = "Type";
			public const string Status = "Status";
			public const string Message = "Message";
		}

		/// <summary>
		/// These names label the errors, not the data. SendAccountDetails belongs to sending the
		/// details, and AccountDetails to fetching them.
		/// </summary>
		public static class ApiNames
		{
			public const string DepositInformation = "DepositInformation";
			public const string AccountDetails = "AccountDetails";
			public const string CheckTranslationAvailable = "CheckTranslationAvailable";
			public const string SendAccountDetails = "SendAccountDetails";
		}
	}
}
