namespace Core.BL
{
	/// <summary>
	/// Business-layer error codes of the checkout parameters (CallError.Code with ErrorType BL).
	/// </summary>
	public enum ECheckoutParameterErrorCode
	{
		INACTIVE_BRANCH = 100
	}
}
