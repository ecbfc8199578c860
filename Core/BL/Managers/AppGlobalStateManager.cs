namespace Core.BL.Managers
{
	/// <summary>
	/// Codes of the BL errors that CartManager returns; they take the values of BLErrorCodes.
	/// </summary>
	public static class AppGlobalStateManager
	{
		public enum ErrorTypes
		{
			/// <summary>
			/// The section is not allowed for the active segment.
			/// </summary>
			Denied = BLErrorCodes.ForbiddenSection,
			/// <summary>
			/// No signed-in user.
			/// </summary>
			NotFound = BLErrorCodes.AuthorizationRequired,
			/// <summary>
			/// The checkout states were not final when polling stopped.
			/// </summary>
			NotReady = BLErrorCodes.TryAgainLater
		}
	}
}
