/*
 * Holds a cashbox's city, address, number and working-time text as plain settable properties, with
 * no validation or behaviour.
 */
namespace Core.BL
{
	public class Cashbox
	{
		string _city;
		string _address;
		long _number;
		string _workTime;

		public string City { get { return _city; } set { _city = value; } }
		public string Address { get { return _address; } set { _address = value; } }
		public long Number { get { return _number; } set { _number = value; } }
		public string WorkTime { get { return _workTime; } set { _workTime = value; } }
	}
}
