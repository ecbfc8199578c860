using System.Collections.Generic;

namespace Core.Resources.Languages
{
	/// <summary>
	/// The numbered message texts the Core's parsers put into their exceptions; each takes the
	/// offending key or value as {0}.
	/// </summary>
	public static class Translation
	{
		private static readonly Dictionary<int, string> texts = new Dictionary<int, string>()
		{
			{ 25, "Info id is not valid type '{0}'" },
			{ 26, "Info value is not of string type '{0}'" },
			{ 27, "Duplicate value for Info id '{0}'" },
			{ 28, "MoreInfo id is not valid type '{0}'" },
			{ 29, "MoreInfo value is not of string type '{0}'" },
			{ 30, "Duplicate value for MoreInfo id '{0}'" },
			{ 31, "Message field name is empty '{0}'" },
			{ 32, "Message value is not of string type '{0}'" },
			{ 33, "Duplicate value for Message field '{0}'" }
		};

		public static string GetTranslation(int id)
		{
			return texts[id];
		}
	}
}
