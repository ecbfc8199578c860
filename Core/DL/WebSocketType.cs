/*
 * Enumerates WebSocket kinds; Unknown is 0, the default for an unset value.
 */
using Core.BL;

namespace Core.DL
{
	public enum WebSocketType
	{
		Unknown,
		LiveBets,
		LineBets,
		LiveScores
	}
}
