namespace Core.BL.Managers
{
	/// <summary>
	/// The handler that hands each change of the sign-in state on as a token change, and the keys of
	/// the cached payment-password status.
	/// </summary>
	public static partial class AuthorizationManager
	{
		/// <summary>
		/// Subscribed in the static constructor: every change of the sign-in state (login, renewal
		/// after expiry, logout) hands the token that now stands to AuthTokenChangedEvent, which no
		/// other member raises. After a logout the value is empty.
		/// </summary>
		private static void OnAuthorizationChanged(bool isAuthorized)
		{
			AuthTokenChangedEvent(authToken.Value);
		}

		/// <summary>
		/// The local-settings keys under which the payment-password status and its reset date
		/// (Unix time) are kept once the user has been told of them.
		/// </summary>
		public static class PaypostStatusCached
		{
			public const string PaypassStatusCached = "PaypassStatusCached";
			public const string PaypassStatusResetDateCached = "PaypassStatusResetDateCached";
		}
	}
}
