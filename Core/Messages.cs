namespace Core.Utils
{
	/// <summary>
	/// The user-facing texts of the Core's models, looked up through CommonLibrary.GetMessage.
	/// </summary>
	public enum Messages
	{
		LOGIN_ERROR,
		FIELD_NAME_ERROR,
		FIELD_MIDDLENAME_ERROR,
		FIELD_LASTNAME_ERROR,
		FIELD_EMAIL_ERROR,
		FIELD_CITY_ERROR,
		FIELD_ADDRESS_ERROR,
		MUST_BE_FILLED,
		NAME,
		MIDDLE_NAME,
		LAST_NAME,
		BET_TYPE_ORDINAR,
		BET_TYPE_EXPRESS,
		BET_TYPE_SYSTEM,
		BET_TYPE_TOTO,
		BET_TYPE_COMPLEX,
		LIVE,
		BET_LOG_STRING_FORMAT,
		PAYLOAD_TO_STRING
	}
}
