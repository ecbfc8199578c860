/*
 * API error codes with a sparse value set: 1 to 7 run in sequence, then fixed values such as 17,
 * 19, 403 and 700 follow.
 */
namespace Core.BL
{
	public enum APIErrorCodes
	{
		AuthorizationRequired = 1,
		WrongLoginOrPassword,
		AccountIsBlocked,
		AuthorizationExpired,
		UsernameIsEmpty,
		PasswordIsEmpty,
		VerificationNeeded,
		UpdateModifyDateExpired = 17,
		NotCorrectMessage = 19,
		ApiInternalError = 403,
		Parallel = 409,
		ConnectivityProblem = 507,
		TooManyRequests = 513,
		CustomUserMessage = 566,
		TooOldClientVersion = 600,
		AuthorizationFromThisAppIsProhibited = 700,
	}
}
