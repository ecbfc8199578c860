/*
 * Declares AuthorizationManager's enums for authorization mode and paypass status, plus delegate
 * signatures for changes to auth state, account info, account details and the token.
 */
using fastJSON;
using System;
using static System.String;

namespace Core.BL.Managers
{
	public static partial class AuthorizationManager
	{
		public enum AuthorizationModeEnum
		{
			NONE,
			CARD,
			LOGIN
		}

		/// <summary>
		/// Numbers are set explicitly, so reordering the members keeps each value.
		/// </summary>
		public enum PaypassStatus
		{
			NA = 0,
			CreateNeeded = 1,
			ResetPending = 2,
			ResetCompleted = 3,
			PasswordNotSet = 4
		}

		public delegate void AuthStateChangedHandler(bool isAuthorized);

		public delegate void AccountInfoChangedHandler(AccountInfo accountInfo);

		public delegate void AccountDetailsChangedHandler(AccountDetails accountDetails);

		public delegate void AuthTokenChangedEventHandler(string NewToken);
	}
}
