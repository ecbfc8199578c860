using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.DL;

namespace Core.BL.Managers
{
	/// <summary>
	/// Helpdesk chat: the business half over Core.DAL.HelpdeskManager.
	/// </summary>
	public static partial class HelpdeskManager
	{
		/// <summary>
		/// Name of the broadcast the bet slip screens listen for when the currency list changes.
		/// </summary>
		public const string CurrencyListUpdatedEvent = "CurrencyListUpdatedEvent";

		public delegate void BannedStateChangedHandler(bool isUserBanned, string message);

		/// <summary>
		/// Raised when an operator check finds the device banned or no longer banned.
		/// </summary>
		public static event BannedStateChangedHandler BannedStateChangedChanged = delegate { };

		/// <summary>
		/// Identifies the device to the helpdesk; the application sets it at start.
		/// </summary>
		public static string deviceId;

		/// <summary>
		/// Chat session: the uid and the code of the last successful authorization.
		/// </summary>
		private static long? sessionId;
		private static long accessToken;

		/// <summary>
		/// Creation time of the newest message held, sent as the modify date of the next request.
		/// </summary>
		private static long modifyDate;

		private static bool isBanned;
		private static string bannedMessage = "";

		/// <summary>
		/// The messages of the chat session, oldest first; the lists that show them hold this
		/// collection.
		/// </summary>
		public static ObservableCollection<HelpdeskMessage> Messages { get; private set; }

		/// <summary>
		/// Operator groups from the last operator check, in their order; null when none came.
		/// </summary>
		public static List<HelpdeskMessageGroup> Groups { get; private set; }

		public static UserInfo UserInfo { get; private set; }

		static HelpdeskManager()
		{
			Messages = new ObservableCollection<HelpdeskMessage>();
		}

		public static bool IsAuthorized()
		{
			return sessionId.HasValue;
		}

		public static bool IsBanned()
		{
			return isBanned;
		}

		public static string BannedMessage()
		{
			return bannedMessage;
		}

		private static CallError NotAuthorizedError()
		{
			return new CallError(CallError.ErrorTypes.BL, (long)BLErrorCodes.AuthorizationRequired, null, null, null, null);
		}

		/// <summary>
		/// Adds the received messages to Messages, replacing those with the same Id, and moves the
		/// modify date to the newest of them.
		/// </summary>
		private static void MergeMessages(Dictionary<long, HelpdeskMessage> received)
		{
			if (received == null)
				return;

			foreach (var message in received.Values.OrderBy(m => m.CreationTimestamp))
			{
				var known = Messages.FirstOrDefault(m => m.Id == message.Id);
				if (known != null)
					Messages[Messages.IndexOf(known)] = message;
				else
					Messages.Add(message);

				if (message.CreationTimestamp > modifyDate)
					modifyDate = message.CreationTimestamp;
			}
		}

		/// <summary>
		/// Drops the chat session and its messages.
		/// </summary>
		private static void ResetSession()
		{
			sessionId = null;
			accessToken = 0;
			modifyDate = 0;
			UserInfo = null;
			Messages.Clear();
		}

		/// <summary>
		/// Asks whether operators are online and which groups they serve. A reply that carries a
		/// message marks the device as banned, with that message as the reason.
		/// </summary>
		public static async Task<CallOperatorsCompletedEventArgs> CallOperatorsTaskAsync(CancellationToken token, string LangIso3)
		{
			var args = await DAL.HelpdeskManager.CallOperatorsTask(token, deviceId, LangIso3);

			if (args.Error == null)
			{
				Groups = args.Groups;

				var banned = !string.IsNullOrEmpty(args.Message);
				var changed = banned != isBanned;
				isBanned = banned;
				bannedMessage = banned ? args.Message : "";

				if (changed)
					BannedStateChangedChanged(isBanned, bannedMessage);
			}

			return args;
		}

		/// <summary>
		/// Opens a chat session for the login (a phone number) in the chosen group; uid links the
		/// session to the signed-in account. The session replaces any earlier one.
		/// </summary>
		public static async Task<AuthorizeCompletedEventArgs> AuthorizeTaskAsync(CancellationToken token, string login, long? uid, long group, string message, string LangIso3)
		{
			var args = await DAL.HelpdeskManager.AuthorizeTask(token, login, uid, group, message, deviceId, LangIso3);

			if (args.Error == null && args.Authorized)
			{
				ResetSession();
				sessionId = args.Uid;
				accessToken = args.Code;
				UserInfo = new UserInfo(args.Uid, login, -1);
				MergeMessages(args.Messages);
			}

			return args;
		}

		public static async Task<AddMessageCompletedEventArgs> AddMessageTaskAsync(CancellationToken token, string message, string LangIso3)
		{
			if (!IsAuthorized())
				return new AddMessageCompletedEventArgs(null, false, "", NotAuthorizedError());

			var args = await DAL.HelpdeskManager.AddMessageTaskAsync(token, sessionId.Value, accessToken, message, modifyDate, deviceId, LangIso3);

			if (args.Error == null)
				MergeMessages(args.Messages);

			return args;
		}

		/// <summary>
		/// Fetches the messages newer than those held and adds them to Messages.
		/// </summary>
		public static async Task<ListMessagesCompletedEventArgs> ListMessagesTaskAsync(CancellationToken token, string LangIso3)
		{
			if (!IsAuthorized())
				return new ListMessagesCompletedEventArgs(null, null, false, "", NotAuthorizedError());

			var args = await DAL.HelpdeskManager.ListMessagesTaskAsync(token, sessionId.Value, accessToken, modifyDate, deviceId, LangIso3);

			if (args.Error == null)
			{
				if (args.UserInfo != null)
					UserInfo = args.UserInfo;
				MergeMessages(args.Messages);
			}

			return args;
		}

		/// <summary>
		/// Sends a message to the helpdesk by mail, for when no operator is online; it needs no
		/// chat session.
		/// </summary>
		public static async Task<SendMailCompletedEventArgs> SendMailTaskAsync(CancellationToken token, string name, string email, string message, long group, long? uid, string LangIso3)
		{
			return await DAL.HelpdeskManager.SendMailTask(token, message, email, name, group, uid, deviceId, LangIso3);
		}

		/// <summary>
		/// Asks for the history of the chat session to be mailed to the address.
		/// </summary>
		public static async Task<HistoryRequestCompletedEventArgs> HistoryRequestTaskAsync(CancellationToken token, string email, string LangIso3)
		{
			if (!IsAuthorized())
				return new HistoryRequestCompletedEventArgs(false, "", NotAuthorizedError());

			return await DAL.HelpdeskManager.HistoryRequestTaskAsync(token, sessionId.Value, accessToken, email, deviceId, LangIso3);
		}

		/// <summary>
		/// Ends the chat session; once the server has closed it, the session and its messages are
		/// dropped.
		/// </summary>
		public static async Task<CloseDialogCompletedEventArgs> CloseDialogTaskAsync(CancellationToken token, string LangIso3)
		{
			if (!IsAuthorized())
				return new CloseDialogCompletedEventArgs(NotAuthorizedError());

			var args = await DAL.HelpdeskManager.CloseDialogTaskAsync(token, sessionId.Value, accessToken, deviceId, LangIso3);

			if (args.Error == null)
				ResetSession();

			return args;
		}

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
			/// <summary>
			/// The reply's "result": whether an operator is online.
			/// </summary>
			public bool IsOperatorsAvailable { get; private set; }
			public bool Result { get; private set; }
			public string Message { get; private set; }
			public List<HelpdeskMessageGroup> Groups { get; set; }

			public CallOperatorsCompletedEventArgs(bool isOperatorsAvailable, bool result, string message, CallError error) : base(error)
			{
				IsOperatorsAvailable = isOperatorsAvailable;
				Result = result;
				Message = message;
			}
		}

		public class SendMailCompletedEventArgs : BaseApiCallCompletedEventArgs
		{
			public bool Result { get; private set; }
			/// <summary>
			/// The reply's "result": whether the mail was accepted.
			/// </summary>
			public bool IsSent { get; private set; }
			public string DebugMessage { get; private set; }
			public bool ParsedResult { get; private set; }
			/// <summary>
			/// The reply's "message": why the mail was not accepted.
			/// </summary>
			public string SendError { get; private set; }

			public SendMailCompletedEventArgs(bool result, bool isSent, string debugMessage, bool parsedResult, string sendError, CallError error) : base(error)
			{
				Result = result;
				IsSent = isSent;
				DebugMessage = debugMessage;
				ParsedResult = parsedResult;
				SendError = sendError;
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
