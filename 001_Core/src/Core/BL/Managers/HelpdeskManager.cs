using System.Collections.Generic;
using Core.DL;

namespace Core.BL.Managers
{
	/// <summary>
	/// Helpdesk chat: the business half over Core.DAL.HelpdeskManager.
	/// </summary>
	public static partial class HelpdeskManager
	{
		public class AddMessageCompletedEventArgs : BaseApiCallCompletedEventArgs
		{
			public Dictionary<long, HelpdeskMessage> Messages { get; private set; }
			public bool Result { get; private set; }
			public string Message { get; private set; }

			public AddMessageCompletedEventArgs(Dictionary<long, HelpdeskMessage> messages, bool result, string message, CallError error) : base(error)
			{
				Messages = messages;
				Result = result;
				Message = message;
			}
		}

		public class ListMessagesCompletedEventArgs : BaseApiCallCompletedEventArgs
		{
			public Dictionary<long, HelpdeskMessage> Messages { get; private set; }
			public UserInfo UserInfo { get; private set; }
			public bool Result { get; private set; }
			public string Radio { get; private set; }

			public ListMessagesCompletedEventArgs(Dictionary<long, HelpdeskMessage> messages, UserInfo userInfo, bool result, string radio, CallError error) : base(error)
			{
				Messages = messages;
				UserInfo = userInfo;
				Result = result;
				Radio = radio;
			}
		}

		public class AuthorizeCompletedEventArgs : BaseApiCallCompletedEventArgs
		{
			public bool Authorized { get; private set; }
			public long Uid { get; private set; }
			public long Group { get; private set; }
			public long Code { get; private set; }
			public Dictionary<long, HelpdeskMessage> Messages { get; private set; }
			public bool Result { get; private set; }
			public string Message { get; private set; }

			public AuthorizeCompletedEventArgs(bool authorized, long uid, long group, long code, Dictionary<long, HelpdeskMessage> messages, bool result, string message, CallError error) : base(error)
			{
				Authorized = authorized;
				Uid = uid;
				Group = group;
				Code = code;
				Messages = messages;
				Result = result;
				Message = message;
			}
		}

		public class CallOperatorsCompletedEventArgs : BaseApiCallCompletedEventArgs
		{
			public bool Success { get; private set; }
			public bool Result { get; private set; }
			public string Message { get; private set; }
			public List<HelpdeskMessageGroup> Groups { get; set; }

			public CallOperatorsCompletedEventArgs(bool success, bool result, string message, CallError error) : base(error)
			{
				Success = success;
				Result = result;
				Message = message;
			}
		}

		public class SendMailCompletedEventArgs : BaseApiCallCompletedEventArgs
		{
			public bool Result { get; private set; }
			public bool Success { get; private set; }
			public string DebugMessage { get; private set; }
			public bool ParsedResult { get; private set; }
			public string Message { get; private set; }

			public SendMailCompletedEventArgs(bool result, bool success, string debugMessage, bool parsedResult, string message, CallError error) : base(error)
			{
				Result = result;
				Success = success;
				DebugMessage = debugMessage;
				ParsedResult = parsedResult;
				Message = message;
			}
		}

		public class CloseDialogCompletedEventArgs : BaseApiCallCompletedEventArgs
		{
			public CloseDialogCompletedEventArgs(CallError error) : base(error)
			{
			}
		}

		public class HistoryRequestCompletedEventArgs : BaseApiCallCompletedEventArgs
		{
			public bool Result { get; private set; }
			public string Message { get; private set; }

			public HistoryRequestCompletedEventArgs(bool result, string message, CallError error) : base(error)
			{
				Result = result;
				Message = message;
			}
		}
	}
}
