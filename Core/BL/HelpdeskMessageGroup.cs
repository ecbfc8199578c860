/*
 * Describes a helpdesk message group with an id, a sort order and a name, all set by the
 * constructor.
 */
namespace Core.BL
{
	public class HelpdeskMessageGroup
	{
		long _id;
		long _order;
		string _name;
		
		public long Id { get { return _id; } set { _id = value; } }
		public long Order { get { return _order; } set { _order = value; } }
		public string Name { get { return _name; } set { _name = value; } }

		/// <summary>
		/// Returns Name unchanged, so a group built with a null name gives null.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}

		public HelpdeskMessageGroup(long id, long order, string name) 	{
			Id = id;
			Order = order;
			Name = name;
     	}
	}
}
