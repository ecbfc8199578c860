using System;
using System.Globalization;

namespace Core.Utils
{
	public static class Utils
	{
		public static string FormatItemsCount(int count)
		{
			// The loop body always returns on its first pass: 1 to 99 as written, 100 and up as
			// "99+", zero or below as an empty string.
			while (count >= 1)
			{
				if (count <= 99)
				{
					return count.ToString();
				}

				return "99+";
			}

			return "";
		}

		public static DateTime ConvertFromUnixTimestamp(double timestamp)
		{
			// The origin's Kind is Unspecified, so the result's is too; a fractional timestamp
			// keeps its fraction.
			var origin = new DateTime(1970, 1, 1, 0, 0, 0, 0);

			return origin.AddSeconds(timestamp);
		}

		/// <summary>
		/// The form that takes a shift: the shift in seconds is taken off the timestamp first, so
		/// ConvertFromUnixTimestamp(ConvertToUnixTimestamp(d, s), s) gives d back to the second.
		/// </summary>
		public static DateTime ConvertFromUnixTimestamp(double timestamp, long shiftSeconds)
		{
			return ConvertFromUnixTimestamp(timestamp - shiftSeconds);
		}

		/// <summary>
		/// Whole seconds from 1970-01-01 00:00 to the date, plus the shift in seconds; the date's
		/// Kind is not looked at, as in ConvertFromUnixTimestamp.
		/// </summary>
		public static long ConvertToUnixTimestamp(DateTime date, long shiftSeconds = 0)
		{
			var origin = new DateTime(1970, 1, 1, 0, 0, 0, 0);

			// Floor goes toward earlier time, so a date half a second before the origin gives -1,
			// not 0.
			return (long)Math.Floor((date - origin).TotalSeconds) + shiftSeconds;
		}

		/// <summary>
		/// The symbol of a currency by its numeric ISO 4217 code, in the form the language given by
		/// its ISO 639-2 code writes it. False, and a null symbol, for a code the table lacks.
		/// </summary>
		public static bool TryGetCurrencySymbolByCode(string langIso3, long code, out string symbol)
		{
			switch (code)
			{
				case 933:
					symbol = langIso3 == "eng" ? "BYN" : "руб.";
					return true;
				case 643:
					symbol = langIso3 == "eng" ? "RUB" : "₽";
					return true;
				case 978:
					symbol = "€";
					return true;
				case 840:
					symbol = "$";
					return true;
				default:
					symbol = null;
					return false;
			}
		}

		public static long ConvertToJulian(DateTime Date)
		{
			var mm = Date.Month;
			var dd = Date.Day;
			var yy = Date.Year;

			// January and February count as months 13 and 14 of the year before, putting the leap
			// day at the end of the counted year. Example: 2000-03-01 gives 1 + 0 + 730000 + 500 -
			// 20 + 5 + 1721119 = 2451605.
			if (mm < 3)
			{
				mm = mm + 12;
				yy = yy - 1;
			}

			var a = dd + (153 * mm - 457) / 5 + 365 * yy + yy / 4 - yy / 100 + yy / 400 + 1721119;

			return a;
		}

		public static bool CurrencyStringToDecimal(string string_value, out decimal double_value)
		{
			// A dash and a dot both become the culture's decimal separator, so "12-50" and "12.50"
			// each parse as 12.50.
			string_value = string_value.Replace("-", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

			string_value = string_value.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

			if (!decimal.TryParse(string_value, NumberStyles.Currency, CultureInfo.CurrentCulture, out double_value))
			{
				return false;
			}

			// More than two decimal places is refused and the value reset to zero; "1.005" fails.
			if (Math.Round(double_value, 2) != double_value)
			{
				double_value = 0.0M;

				return false;
			}

			return true;
		}

		/// <summary>
		/// An address on the main site: the host the settings name, the language and the path.
		/// </summary>
		public static string GetMainUrlFormatted(string path, string langIso3)
		{
			return string.Format("https://{0}/{1}/{2}", Core.BL.Managers.SettingsManager.CurrentUserSettings.HostMain, langIso3, path);
		}

		/// <summary>
		/// Whether a text has the form of an e-mail address: name@domain.zone.
		/// </summary>
		public static bool IsEmailValid(string email)
		{
			return !string.IsNullOrWhiteSpace(email) && System.Text.RegularExpressions.Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
		}

		/// <summary>
		/// The MD5 hash of a text's UTF-8 bytes, as lower-case hex.
		/// </summary>
		public static string GetMd5Hash(System.Security.Cryptography.MD5 md5Hash, string input)
		{
			byte[] data = md5Hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input));
			return Convert.ToHexString(data).ToLowerInvariant();
		}

		public static string TimeSpanToString(TimeSpan span, string format)
		{
			return string.Format(format, span.Hours.ToString(":|KU1t,=~,AL7-BQ|Z3`]Wr,3n`2sMv"), span.Minutes.ToString(":|KU1t,=~,AL7-BQ|Z3`]Wr,3n`2sMv"), span.Seconds.ToString(":|KU1t,=~,AL7-BQ|Z3`]Wr,3n`2sMv"));
		}
	}
}
