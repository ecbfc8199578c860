using System.Collections.Generic;

namespace Core.Resources
{
	public static partial class Strings
	{
		/// <summary>
		/// The texts of the app looked up by key.
		/// </summary>
		public static Table Instance { get; } = new Table();

		public class Table
		{
			readonly Dictionary<string, string> texts = new Dictionary<string, string>
			{
				{ "operatorsCheckListenerImplementedError", "The activity must implement IOperatorsCheckListener" },
			};

			/// <summary>
			/// The text of the key; the key itself when there is no text for it.
			/// </summary>
			public string GetString(string key)
			{
				string text;
				return texts.TryGetValue(key, out text) ? text : key;
			}
		}
	}
}
