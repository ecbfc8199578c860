using System;

using Core.BL.Managers;

namespace GUIAndroid
{
	/// <summary>
	/// Small helpers of the app: what it remembers between runs, and With for building an object in one expression.
	/// </summary>
	public static class AppHelpers
	{
		/// <summary>
		/// Runs the action on the object and hands the object on.
		/// </summary>
		public static T With<T>(this T obj, Action<T> action)
		{
			action(obj);
			return obj;
		}

		/// <summary>
		/// The text with its first letter in upper case.
		/// </summary>
		public static string UppercaseFirst(this string text)
		{
			return string.IsNullOrEmpty(text) ? text : char.ToUpper(text[0]) + text.Substring(1);
		}

		/// <summary>
		/// The time span as Core's Utils.TimeSpanToString writes it with that format.
		/// </summary>
		public static string TimeSpanToString(this TimeSpan span, string format)
		{
			return Core.Utils.Utils.TimeSpanToString(span, format);
		}

		public static byte[] BinarySerializeObject(this object value)
		{
			return Core.Serializer.BinarySerializeObject(value);
		}

		public static T BinaryDeserializeObject<T>(this byte[] data)
		{
			return Core.Serializer.BinaryDeserializeObject<T>(data);
		}

		/// <summary>
		/// Values the app keeps in the local settings.
		/// </summary>
		public static class Settings
		{
			const string LastUsedPhoneNumberOnHelpdeskKey = "LastUsedPhoneNumberOnHelpdesk";

			/// <summary>
			/// The phone number last given to the helpdesk; empty before the first one.
			/// </summary>
			public static string LastUsedPhoneNumberOnHelpdesk
			{
				get
				{
					return SettingsManager.localSettings.GetString(LastUsedPhoneNumberOnHelpdeskKey, "");
				}
				set
				{
					SettingsManager.localSettings.PutValue(LastUsedPhoneNumberOnHelpdeskKey, value).Commit();
				}
			}
		}
	}
}
