/*
 * Describes a failed call by type, code and message, and reports it on construction. Unless the
 * type and code pair is one of three exempt ones, the message is logged and added as a payload
 * error report to BaseApiCallCompletedEventArgs notifications.
 */
using System;
using Core.BL;
using SQLite;
namespace Core.DL
{
	[Serializable]
	public class CallError
	{
		public enum ErrorTypes
		{
			Unknown,
			Network,
			Parse,
			API,
			BL,
			Cardreader,
			TerminalServer,
			Translation,
			ProgramLogic
		}

		/// <summary>
		/// Codes of the errors the client finds in a reply.
		/// </summary>
		public enum SpecificErrorCode
		{
			RESPONSE_PARSING_ERROR = 2
		}

		public enum KnownApiErrors
		{
			ErrorInParsingResult = 2
		}

		public static class ErrorCategories
		{
			public const long ApplicationLogic = 0;
		}

		public long Code
		{
			get;
			set;
		}

		public string Message
		{
			get;
			set;
		}

		public ErrorTypes ErrorType
		{
			get;
			set;
		}

		public string ErrorReport
		{
			get;
			set;
		}

		public static event EventHandler ProcessNotificationEvent = delegate { };

		public CallError(ErrorTypes etType, long iCode, string Url, string sMessage, string tcua = null, string tch = null)
		{
			Code = iCode;
			ErrorType = etType;
			Message = sMessage;
			if (!string.IsNullOrEmpty(Url))
			{
				// ToString runs here, so Code, ErrorType and Message must already be set; with a
				// URL, type Network, code 404 and no message this gives "url => Network => 404".
				ErrorReport = string.Format("{0} => {1}", Url, this);
			}
			// These three type and code pairs build the error but skip logging and notification;
			// API code 2 equals KnownApiErrors.ErrorInParsingResult.
			if (ErrorType == ErrorTypes.API && Code == 566L)
			{
				return;
			}
			if (ErrorType == ErrorTypes.BL && Code == 5L)
			{
				return;
			}
			if (ErrorType == ErrorTypes.API && Code == 2L)
			{
				return;
			}
			ProcessNotification(Url, Message);
		}

		/// <summary>
		/// An error of the client's own, with no URL or message.
		/// </summary>
		public CallError(ErrorTypes type, long code = 0) : this(type, code, null, null)
		{
		}

		public static void ProcessNotification(string Url, string Message)
		{
			// A null or empty message stops here, so the short constructor never logs or notifies.
			if (string.IsNullOrEmpty(Message))
			{
				return;
			}
			Logging.Error(Message);
			BaseApiCallCompletedEventArgs.AddNotifications(new PayloadErrorReport[] { new PayloadErrorReport(Url, Message) });
		}

		public override string ToString()
		{
			if (Message == null)
			{
				return string.Format("{0} => {1}", ErrorType, Code);
			}
			return string.Format("{0}:{1}:{2}", ErrorType, Code, Message);
		}
	}
}
