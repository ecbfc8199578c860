namespace Core.DAL
{
	/// <summary>
	/// Keys of the token and account-info replies read by AuthorizationManager (DAL), and the
	/// action names its parse errors are reported under.
	/// </summary>
	public static class Res
	{
		#region Actions

		public const string A_GET_TOKEN = "RestAuthorization/Token/Get";
		public const string A_RENEW_TOKEN = "RestAuthorization/Token/Renew";
		public const string A_RENEW_TOKEN_WITH_INFO = "RestAuthorization/Token/RenewWithInfo";
		public const string A_ACCOUNT_INFO_DETAIL = "AccountInfo/Detailed/Get";

		#endregion

		#region Token

		public const string AT_JSON_CODE = "code";
		public const string AT_JSON_EXPIRES = "expires";

		/// <summary>
		/// The account-info object a token reply may carry.
		/// </summary>
		public const string S_USERSETTINGS = "usersettings";

		#endregion

		#region Account info

		public const string AI_JSON_LOGIN = "login";
		public const string AI_JSON_UPDWARN = "updwarn";
		public const string AI_JSON_USERID = "userid";
		public const string AI_JSON_DOCTYPE = "doctype";
		public const string AI_JSON_MINBETLINE = "minbetline";
		public const string AI_JSON_MINBETLIVE = "minbetlive";
		public const string AI_JSON_BLOCKSTAT = "blockstat";
		public const string AI_JSON_VIPRESTR = "viprestr";
		public const string AI_JSON_1POS = "1pos";
		public const string AI_JSON_BALANC = "balance";
		public const string AI_JSON_OPOSITIONS = "opositions";
		public const string AI_JSON_CUPISOPERATIONS = "cupisoperations";

		/// <summary>
		/// The CUPIS identification state.
		/// </summary>
		public const string SI_JSON_ST = "st";

		#endregion

		#region Balance (inside AI_JSON_BALANC)

		public const string AIB_JSON_CREDIT = "credit";
		public const string AIB_JSON_AVAIL = "avail";
		public const string AIB_JSON_CURR_BETS = "curr_bets";
		public const string AIB_JSON_TOTAL = "total";
		public const string AIB_JSON_CURR = "curr";
		public const string AIB_JSON_REQUESTED = "requested";
		public const string AIB_JSON_BONUS = "bonus";

		#endregion
	}
}
