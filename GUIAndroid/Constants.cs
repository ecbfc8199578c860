namespace GUIAndroid
{
	/// <summary>
	/// The app's own keys: intent extras, saved-state and argument keys, broadcast actions, the
	/// local-settings keys of the screens and the analytics names of some screens. Standing in the
	/// GUIAndroid namespace, it comes before Core.Constants for the screens.
	/// </summary>
	public static class Constants
	{
		#region Saved state and arguments

		public const string LINK = "LINK";
		public const string SPORT_EVENTS_ARG_KEY = "SPORT_EVENTS";
		public const string SPORT_EVENTS_FILTER_ARG_KEY = "SPORT_EVENTS_FILTER";
		public const string COLLAPSED_GROUPS_KEY = "COLLAPSED_GROUPS";
		public const string MESSAGE = "MESSAGE";

		#endregion

		#region Intent extras

		public const string WITHDRAW_AMOUNT = "WITHDRAW_AMOUNT";
		public const string WITHDRAW_MESSAGE = "WITHDRAW_MESSAGE";
		public const string WITHDRAW_STATUS = "WITHDRAW_STATUS";

		/// <summary>
		/// The checkout parameters and the checked-out cart, under the keys
		/// CommonCartCheckoutCompleted reads them from.
		/// </summary>
		public const string EmitBeFieldName = "CheckoutParameters";
		public const string EmitCartFieldName = "CheckoutedItems";

		public static class IntentKeys
		{
			public const string PaymentSystem = "PaymentSystem";

			/// <summary>
			/// The title and the page section of CommonWebScreen (its TITLE_EXTRA and API_SECTION_EXTRA).
			/// </summary>
			public const string HeadingResource = "TITLE";
			public const string PageContent = "API_SECTION";

			/// <summary>
			/// The page section that tells about a payment system.
			/// </summary>
			public const string AboutPaymentSystem = "about_payment_system";
		}

		#endregion

		#region Broadcast actions

		public const string BROADCAST_USER_LOGGED_IN = "com.beltetra.full.action.USER_LOGGED_IN";
		public const string BROADCAST_USER_LOGGED_OUT = "com.beltetra.full.action.USER_LOGGED_OUT";
		public const string BROADCAST_LANGUAGE_CHANGED = "com.beltetra.full.action.LANGUAGE_CHANGED";

		#endregion

		#region Local settings

		public static class Keys
		{
			public const string HdExternalName = "HdExternalName";
			public const string HdExternalEmail = "HdExternalEmail";
		}

		#endregion

		#region Analytics screen names

		public const string STATISTICS_EVENT = "Event Statistics";
		public const string GA_SCREEN_TOTO_COMPLETED_BETS = "Toto Completed Bets";

		#endregion
	}
}
