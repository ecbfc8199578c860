/*
 * Every member is a compile-time const string, so its value is copied into each assembly that uses
 * it, and changing a value means rebuilding those callers. A setting or form field is only matched
 * when writer and reader use the same constant. The groups are independent: equal values in two
 * regions are still separate constants.
 */
namespace Core
{
	/// <summary>
	/// Keys and form-field names the Core reads and writes under one name each: the keys of the
	/// user's application settings (SettingsManager.GeneralSettings.CurrentAppSettings), the favourite
	/// stake keys of the settings sent to the server, the LocalSettings keys of the two hosts, and the
	/// form fields AuthorizationSource posts for login, account details and account documents.
	/// </summary>
	public static class Constants
	{
		#region Application settings (CurrentAppSettings keys)

		/// <summary>
		/// Each value is the member name without the CurrentUserSettings prefix. For example,
		/// CurrentUserSettingsTopMatchesCount is "TopMatchesCount". The prefix exists only in code,
		/// so a stored setting is kept under the short value.
		/// </summary>
		public const string CurrentUserSettingsEnableTransitionAnimation = "EnableTransitionAnimation";
		public const string CurrentUserSettingsEnableMainViewAutoUpdating = "EnableMainViewAutoUpdating";
		public const string CurrentUserSettingsKeepActiveSportSegment = "KeepActiveSportSegment";
		public const string CurrentUserSettingsOddsValueChangingInPlayBetConfirmationEnabled = "OddsValueChangingInPlayBetConfirmationEnabled";
		public const string CurrentUserSettingsMainViewReloadingFreezeInterval = "MainViewReloadingFreezeInterval";
		public const string CurrentUserSettingsMainViewAutoUpdateTimeout = "MainViewAutoUpdateTimeout";
		public const string CurrentUserSettingsMarketSortingOrderNumber = "MarketSortingOrderNumber";
		public const string CurrentUserSettingsTopMatchesCount = "TopMatchesCount";
		public const string CurrentUserSettingsMarketSortingOrderDescendingEnabled = "MarketSortingOrderDescendingEnabled";
		public const string CurrentUserSettingsLiveScoresScreenAutoUpdatingEnabled = "LiveScoresScreenAutoUpdatingEnabled";
		public const string CurrentUserSettingsOddsValueChangingUserMaxPercentage = "OddsValueChangingUserMaxPercentage";
		public const string CurrentUserSettingsTopEventsPeriodDays = "TopEventsPeriodDays";
		public const string CurrentUserSettingsTopEventsEnableSwitch = "TopEventsEnableSwitch";
		public const string CurrentUserSettingsAlwaysBlockScreenOrientationCheckBox = "AlwaysBlockScreenOrientationCheckBox";
		public const string CurrentUserSettingsMainViewMaxCachedTimeBetweenReload = "MainViewMaxCachedTimeBetweenReload";
		public const string CurrentUserSettingsUpdateSettingsInterval = "UpdateSettingsInterval";
		public const string CurrentUserSettingsOddsValueChangingUserMinPercentage = "OddsValueChangingUserMinPercentage";
		public const string CurrentUserSettingsLiveScoresScreenAutoUpdatingTimeout = "LiveScoresScreenAutoUpdatingTimeout";
		public const string CurrentUserSettingsDisplayItemsCountOnBetSlip = "DisplayItemsCountOnBetSlip";
		public const string CurrentUserSettingsOddsValueChangingUserEnabled = "OddsValueChangingUserEnabled";
		public const string CurrentUserSettingsShowSubCouponEnableSwitch = "ShowSubCouponEnableSwitch";
		public const string CurrentUserSettingsTicketSharingAutoAccountingEnabled = "TicketSharingAutoAccountingEnabled";
		/// <summary>
		/// Holds the same string as FavoritesSum1 in the next region, but the two are separate
		/// constants, so a change to one value does not carry over to the other.
		/// </summary>
		public const string CurrentUserSettingsFavoritesSum1 = "FavoritesSum1";
		public const string CurrentUserSettingsUpdateAccountInfoInterval = "UpdateAccountInfoInterval";

		#endregion

		#region Favourite stakes (GeneralSettings.ToString, sent to the server)

		/// <summary>
		/// The three stake slots are numbered 1 to 3 in both their names and their values. Only the
		/// first also has a CurrentUserSettings counterpart above.
		/// </summary>
		public const string FavoritesSum1 = "FavoritesSum1";
		public const string FavoritesSum2 = "FavoritesSum2";
		public const string FavoritesSum3 = "FavoritesSum3";

		#endregion

		#region LocalSettings keys

		/// <summary>
		/// The key DL/HelpdeskSource reads the helpdesk host from.
		/// </summary>
		public const string PrefKeyHostHelpdesk = "HelpdeskHost";
		/// <summary>
		/// Each host has its own key, so the helpdesk host and the main host are stored and read
		/// independently of each other.
		/// </summary>
		public const string PrefKeyHostMain = "MainHost";

		#endregion

		#region Form fields posted by AuthorizationSource

		/// <summary>
		/// The two fields of a login post; both must be present for a login request.
		/// </summary>
		public const string CONTROLLER_API_METHOD_PARAM_LOGIN = "login";
		public const string CONTROLLER_API_METHOD_PARAM_PASS = "password";

		/// <summary>
		/// A password change posts three fields: the current password, and the new one twice, under
		/// new_password and confirm_password.
		/// </summary>
		public const string CONTROLLER_API_METHOD_PARAM_OLD_PASSWORD = "old_password";
		public const string CONTROLLER_API_METHOD_PARAM_NEW_PASSWORD = "new_password";
		public const string CONTROLLER_API_METHOD_PARAM_CONFIRM_PASSWORD = "confirm_password";

		/// <summary>
		/// Field names are lowercase with underscores, unlike the PascalCase reply keys in
		/// ApiConstants.Attributes. "adress" is spelled here exactly as it is posted.
		/// </summary>
		public const string CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_EMAIL = "email";
		public const string CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_ID_COUNTRY = "id_country";
		public const string CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_CITY = "city";
		public const string CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_ADRESS = "adress";
		public const string CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_PHONE = "phone";
		public const string CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_PHONE_PASS = "phone_pass";
		public const string CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_ID_DOC_TYPE = "id_doc_type";
		public const string CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_SECOND_DOC_TITLE = "second_doc_title";
		public const string CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_SUBSCRIBEDTONEWS = "subscribed_to_news";
		public const string CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_PASSPORT_ISSUED = "passport_issued";

		/// <summary>
		/// Each date is posted as three fields (year, month and day) rather than as one date
		/// string, and both the passport date and the birth date follow this.
		/// </summary>
		public const string CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_PASSPORT_DATE_YEAR = "passport_date_year";
		public const string CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_PASSPORT_DATE_MONTH = "passport_date_month";
		public const string CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_PASSPORT_DATE_DAY = "passport_date_day";
		public const string CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_BIRTH_DATE_YEAR = "birth_date_year";
		public const string CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_BIRTH_DATE_MONTH = "birth_date_month";
		public const string CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_BIRTH_DATE_DAY = "birth_date_day";
		public const string CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_FIRST_NAME = "first_name";
		public const string CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_SECOND_NAME = "second_name";
		public const string CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_LAST_NAME = "last_name";
		/// <summary>
		/// Has the same value, "id_doc_type", as ACCOUNT_DETAIL_ID_DOC_TYPE, so the account-details
		/// form and the documents form post the document type under one field name.
		/// </summary>
		public const string CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_ID_DOC_TYPE = "id_doc_type";
		public const string CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_PASSPORT_SERIES = "passport_series";
		public const string CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_PASSPORT_NUMBER = "passport_number";
		public const string CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_UID = "uid";

		#endregion
	}
}
