/*
 * Holds one raw websocket message as event data: its counter, socket type, message kind, modify
 * date and reply dictionary. When receiving failed, it holds a CallError instead.
 */
using System.Collections.Generic;
using Core.BL;

namespace Core.DL
{
	public class WebSocketMessageRawDataReceivedEventArgs : BaseApiCallCompletedEventArgs
	{
		private long _modifyDate;
		private long _counter;
		private WebSocketType _socketType;

		private WebSocketMessageType _messageType;

		public long ModifyDate { get { return _modifyDate; } set { _modifyDate = value; } }
		public long Counter { get { return _counter; } set { _counter = value; } }
		public WebSocketType SocketType { get { return _socketType; } set { _socketType = value; } }

		public WebSocketMessageType MessageType { get { return _messageType; } set { _messageType = value; } }

		/// <summary>
		/// Unknown is 0, so a message built without a kind, as by the error constructor, reports
		/// Unknown.
		/// </summary>
		public enum WebSocketMessageType
		{
			Unknown = 0,
			Events,
			Coeffs
		}

		public WebSocketMessageRawDataReceivedEventArgs(long Counter, WebSocketType SocketType, WebSocketMessageType MessageType, long ModifyDate, Dictionary<string, object> Reply) : base(null)
		{
			this.Counter = Counter;
			this.SocketType = SocketType;
			this.MessageType = MessageType;
			this.ModifyDate = ModifyDate;
			this.Reply = Reply;
		}

		/// <summary>
		/// Only the error is set; Counter and ModifyDate stay 0 and MessageType stays Unknown.
		/// </summary>
		public WebSocketMessageRawDataReceivedEventArgs(CallError error) : base(error)
		{
		}
	}
}
