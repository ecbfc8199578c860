/*
 * Holds a user's id, name and numeric status, all set by the constructor and freely reassignable;
 * no status meanings are defined here.
 */
namespace Core.BL
{
	public class UserInfo
	{
		    long _id;
		string _username;
		long _status;
		
		public long Id { get { return _id; } set { _id = value; } }
		public string Username { get { return _username;} set { _username = value;} }
		public long Status { get { return _status; } set { _status = value; } }

		public UserInfo(long id, string username, long status)
		{
			Id = id;
			Username = username;
			Status = status;
		}
	}
}
