/*
 * Parse failure kinds, implicitly numbered 0 (GeneralError) through 4 (NotificationError).
 */
namespace Core.BL
{
	public enum ParseErrorCodes
	{
		GeneralError,
		EnvelopeError,
		MessageStructureError,
		JsonError,
		NotificationError
	}
}
