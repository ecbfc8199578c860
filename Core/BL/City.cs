/*
 * Wraps one settable name string, with no validation, so it may be null.
 */
using Core;

namespace Core.BL
{
	public class City
	{
		string _name;
		public string Name { get { return _name; } set { _name = value; } }
	}
}
