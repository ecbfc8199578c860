/*
 * Segment holds an id, a name, an optional description and an order, and converts to and from a
 * JSON dictionary through fastJSON. Equality and hashing use only Id, so two segments with the
 * same Id but different names count as the same key in sets and dictionaries. FromJSON expects the
 * parsed value to be a Dictionary<string, object> and checks its attributes through BaseParser
 * before reading them.
 */
using System;
using System.Collections.Generic;
using Core.DAL;

namespace Core.BL
{
	public class Segment
	{
		public long Id
		{
			get { return _id; }
			set { _id = value; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public long Order { get; set; }

		public string Description { get; set; }

		protected string _name;
		protected long _id;

		public Segment(long id, string name, string description)
		{
			_id = id;
			_name = name;
			Description = description;
		}

		public override string ToString()
		{
			return Name;
		}

		public override bool Equals(object obj)
		{
			return (obj is Segment) && (obj as Segment).Id == this.Id;
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}

		public string ToJSON()
		{
			return fastJSON.JSON.ToJSON (new Dictionary<string, object> () {
				{ "id", Id },
				{ "name", Name },
				{ "order", Order },
				{ "description", Description}
			});
		}

		public static Segment FromJSON(object jsonObject)
		{
			// The required attributes are checked before the casts below read them; an absent
			// description stays null and an absent order leaves Order at 0.
			BaseParser.CheckAttribute(jsonObject, "id", typeof(long), "Segment");
			BaseParser.CheckAttribute(jsonObject, "name", typeof(string), "Segment");

			string description = null;
			if(BaseParser.HasOptionalAttribute(jsonObject, "description", typeof(string), "Segment"))
			{
				description = Convert.ToString((jsonObject as Dictionary<string, object>)["description"]);
			}

			Segment segment = new Segment((long)(jsonObject as Dictionary<string, object>)["id"],
				Convert.ToString((jsonObject as Dictionary<string, object>)["name"]), description);

			// Order is set after construction because the constructor takes no order argument.
			if(BaseParser.HasOptionalAttribute(jsonObject, "order", typeof(long), "Segment"))
			{
				segment.Order = (long)(jsonObject as Dictionary<string, object>)["order"];
			}

			return segment;
		}
	}
}
