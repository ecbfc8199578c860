/*
 * Action codes with explicit values: NoAction 0, SwitchToNextIp 2, ReSelectSegment 3.
 */
namespace Core.BL
{
	public enum APIActionCodes
	{
		NoAction,
		SwitchToNextIp = 2,
		ReSelectSegment
	}
}
