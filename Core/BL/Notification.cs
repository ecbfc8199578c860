/*
 * Models a notification identified by Id alone. Equality and hash code ignore title, message and
 * timestamp, so two instances that share an Id act as one key in hash-based collections.
 */
using System;

namespace Core.BL
{
	public class Notification
	{
		string _message;
		string _title;
		DateTime _dateTime;
		long _id;

        public string Message { get { return _message; } set { _message = value; } }
        public string Title { get { return _title; } set { _title = value; } }
		public DateTime Timestamp { get { return _dateTime; } set { _dateTime = value; } }
		public long Id { get { return _id; } set { _id = value; } }

		public Notification(long id)
		{
			Id = id;
		}

		public override bool Equals(object obj)
		{
			// The is check also accepts subclasses, so a derived instance with the same Id counts
			// as equal.
			if(obj != null && obj is Notification)
				return (obj as Notification).Id == Id;
			return false;
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}

		public override string ToString()
		{
			return "Notification(" + Id + "):  Title: " + Title + " Message: " + Message;
		}
	}
}
