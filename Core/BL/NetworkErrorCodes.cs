/*
 * Network failure kinds, implicitly numbered 0 (GeneralError) through 4 (HttpError).
 */
namespace Core.BL
{
	public enum NetworkErrorCodes
	{
		GeneralError,
		OperationCancelled,
		OperationTimeouted,
		NonCoreServer,
		HttpError
	}
}
