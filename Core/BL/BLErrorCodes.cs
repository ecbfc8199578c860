/*
 * Error codes numbered implicitly, from AuthorizationRequired at 0 to QuickBetWithEmptyCart at 8.
 */
namespace Core.BL
{
	public enum BLErrorCodes
	{
		AuthorizationRequired,
		AuthorizationExpired,
		CartIsAlreadyCheckouted,
		TryAgainLater,
		ManagerIsNotAvailable,
		OperationCancelledByUser,
		ForbiddenSection,
		SkksCheckFailed,
		QuickBetWithEmptyCart
	}
}
