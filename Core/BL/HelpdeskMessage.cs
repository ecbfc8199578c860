/*
 * Represents one helpdesk message as a mutable record. The constructor sets the id, status, text
 * and both timestamps, and leaves Username and Src null until they are assigned.
 */
namespace Core.BL
{
	public class HelpdeskMessage
	{
		long _id;
		StatusEnum _status;
		string _message;
		string _src;
		System.DateTime _timestamp;
		/// <summary>
		/// Stored as a long beside the DateTime Timestamp, and nothing here converts one into the
		/// other.
		/// </summary>
		long _creationTimestamp;
		string _username;

		public long Id { get { return _id; } set { _id = value; } }
		public StatusEnum Status { get { return _status; } set { _status = value; } }
		public string Message { get { return _message; } set { _message = value; } }
		public System.DateTime Timestamp { get { return _timestamp; } set { _timestamp = value; } }
		public long CreationTimestamp { get { return _creationTimestamp; } set { _creationTimestamp = value; } }
		public string Username { get { return _username; } set { _username = value; } }
		public string Src { get { return _src; } set { _src = value; } }

		public HelpdeskMessage(long id, StatusEnum status, string message, System.DateTime timestamp, long creationTimestamp)
		{
			Id = id;
			Status = status;
			Message = message;
			Timestamp = timestamp;
			CreationTimestamp = creationTimestamp;
		}

		/// <summary>
		/// Values are explicit, so a stored integer casts straight to a member, and an unlisted
		/// integer casts to an unnamed value without failing.
		/// </summary>
		public enum StatusEnum
		{ 
			Unknown = 0,
			UserMessage =       1,
			OperatorMessage =   2,
			UserFromDomain = 3,
			WriteMessageAndWaitForOperator = 4,
			Type5 = 5,
			Type6 = 6
		}
	}
}
