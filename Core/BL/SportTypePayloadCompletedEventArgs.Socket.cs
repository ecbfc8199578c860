using Core.BL.Managers;

namespace Core.BL
{
	public partial class SportTypePayloadCompletedEventArgs : BasePayloadCompletedEventArgs<SportType>
	{
		/// <summary>
		/// Modify date of the last socket message taken in.
		/// </summary>
		private long SocketModifyDate;

		/// <summary>
		/// Keeps the socket message in the buffer; it is merged with the next HTTP payload that it
		/// is not older than.
		/// </summary>
		private void ProcessSocketMessage(BetsManager.WebSocketMessageReceivedEventArgs obj)
		{
			tryAddToWebSocketBuffer(obj);
			SocketModifyDate = obj.WebSocketMessageArgs.ModifyDate;
		}
	}
}
