using System.Reflection;

namespace Localization
{
	/// <summary>
	/// Texts of the app's string resources by name.
	/// </summary>
	public static class Localization
	{
		/// <summary>
		/// Format of the created-deposit message: {0} the title, {1} the amount, {2} the currency.
		/// </summary>
		public static string deposit_request_has_been_created => GetString(nameof(deposit_request_has_been_created));

		/// <summary>
		/// The string resource named key; an empty text when there is no key, the key itself when no resource has that name.
		/// </summary>
		public static string GetString(string key)
		{
			if (key == null)
			{
				return string.Empty;
			}
			FieldInfo field = typeof(GUIAndroid.Resource.String).GetField(key, BindingFlags.Public | BindingFlags.Static);
			return field == null ? key : Android.App.Application.Context.GetString((int)field.GetValue(null));
		}
	}
}
