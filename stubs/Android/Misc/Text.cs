// Stand-in for Android.Text (+ .Method, .Style), Android.Net, Android.Telephony, Android.Provider and Android.Webkit
// of Mono.Android: text events and spans as plain holders, Html.FromHtml reduced to its text, Uri over System.Uri,
// a connected network, a fixed device identity, a WebView that keeps what it was given to load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Runtime;
using Android.StandIn;
using Android.Util;

namespace Android.Text
{
	[Flags]
	public enum InputTypes
	{
		Null = 0,
		ClassText = 1,
		ClassNumber = 2,
		ClassPhone = 3,
		ClassDatetime = 4,
		TextVariationEmailAddress = 32,
		TextVariationPassword = 128,
		NumberFlagSigned = 4096,
		NumberFlagDecimal = 8192,
		TextFlagCapSentences = 16384,
		TextFlagMultiLine = 131072,
	}

	public enum SpanTypes
	{
		InclusiveExclusive = 17,
		InclusiveInclusive = 18,
		ExclusiveExclusive = 33,
		ExclusiveInclusive = 34,
	}

	public interface ISpanned : Java.Lang.ICharSequence { }
	public interface ISpannable : ISpanned
	{
		void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
	}

	public interface IEditable : Java.Lang.ICharSequence { }
	public interface IInputFilter : IJavaObject { }
	public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
	{
		public InputFilterLengthFilter(int max)
		{
			Max = max;
		}

		public int Max { get; }
	}

	/// <summary>Text with spans: the characters are kept, the spans are only listed.</summary>
	public class SpannableString : Java.Lang.Object, ISpannable
	{
		readonly string text;
		public SpannableString(string source)
		{
			text = source ?? "";
		}

		public SpannableString(Java.Lang.ICharSequence source) : this(source?.ToString()) { }
		public List<(Java.Lang.Object what, int start, int end)> Spans { get; } = new List<(Java.Lang.Object, int, int)>();
		public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => Spans.Add((what, start, end));
		public int Length() => text.Length;
		public char CharAt(int index) => text[index];
		public IEnumerator<char> GetEnumerator() => text.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => text.GetEnumerator();
		public override string ToString() => text;
	}

	sealed class SpannedString : Java.Lang.Object, ISpanned
	{
		readonly string text;
		public SpannedString(string text)
		{
			this.text = text;
		}

		public int Length() => text.Length;
		public char CharAt(int index) => text[index];
		public IEnumerator<char> GetEnumerator() => text.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => text.GetEnumerator();
		public override string ToString() => text;
	}

	sealed class Editable : Java.Lang.Object, IEditable
	{
		readonly string text;
		public Editable(string text)
		{
			this.text = text ?? "";
		}

		public int Length() => text.Length;
		public char CharAt(int index) => text[index];
		public IEnumerator<char> GetEnumerator() => text.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => text.GetEnumerator();
		public override string ToString() => text;
	}

	public static class Html
	{
		/// <summary>The text of the HTML: tags dropped, &lt;br&gt; and block ends as line breaks, entities decoded.</summary>
		public static ISpanned FromHtml(string source)
		{
			var s = source ?? "";
			s = Regex.Replace(s, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
			s = Regex.Replace(s, @"</(p|div|h\d|li)>", "\n", RegexOptions.IgnoreCase);
			// The source's whitespace and line breaks stay as they are here, whereas Android's
			// Html.fromHtml collapses runs of whitespace to one space. Bold, colour and link
			// markup are dropped rather than kept as spans.
			s = Regex.Replace(s, @"<[^>]*>", "");
			s = System.Net.WebUtility.HtmlDecode(s);
			return new SpannedString(s.TrimEnd('\n'));
		}

	}

	public class TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after) : EventArgs
	{
		public IEnumerable<char> Text { get; } = text;
		public int Start { get; } = start;
		public int BeforeCount { get; } = before;
		public int AfterCount { get; } = after;
	}

	public class AfterTextChangedEventArgs(IEditable editable) : EventArgs
	{
		public IEditable Editable { get; } = editable;
	}

	public static class TextUtils
	{
		/// <summary>A Java enum, bound as a class of constants (so a TextView's Ellipsize can be null).</summary>
		public sealed class TruncateAt : Java.Lang.Object
		{
			TruncateAt() { }
			public static TruncateAt Start { get; } = new TruncateAt();
			public static TruncateAt End { get; } = new TruncateAt();
		}

		public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);
	}
}

namespace Android.Text.Method
{
	public interface IMovementMethod : IJavaObject { }
	public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
	{
		static readonly LinkMovementMethod instance = new LinkMovementMethod();
		public static IMovementMethod Instance => instance;
	}
}

namespace Android.Text.Style
{
	public class ForegroundColorSpan : Java.Lang.Object
	{
		public ForegroundColorSpan(Android.Graphics.Color color)
		{
			ForegroundColor = color;
		}

		public ForegroundColorSpan(int color)
		{
			ForegroundColor = new Android.Graphics.Color(color);
		}

		public Android.Graphics.Color ForegroundColor { get; }
	}

	public class StyleSpan(Android.Graphics.TypefaceStyle style) : Java.Lang.Object
	{
		public Android.Graphics.TypefaceStyle Style { get; } = style;
	}
}

namespace Android.Net
{
	public sealed class Uri : Java.Lang.Object
	{
		readonly string text;
		readonly System.Uri uri;

		Uri(string text)
		{
			this.text = text;
			System.Uri.TryCreate(text, UriKind.Absolute, out uri);
		}

		public static Uri Parse(string uriString) => new Uri(uriString ?? "");
		public string Scheme => uri?.Scheme ?? (text.Contains(":") ? text.Substring(0, text.IndexOf(':')) : null);
		public string Host => uri?.Host;
		/// <summary>
		/// Host and Path are null for a string that System.Uri cannot read as absolute, such as a
		/// relative path. Android's Uri.parse still gives such a string its path.
		/// </summary>
		public string Path => uri != null ? System.Uri.UnescapeDataString(uri.AbsolutePath) : null;
		public string GetQueryParameter(string key)
		{
			if (uri == null || string.IsNullOrEmpty(uri.Query))
				return null;
			foreach (var part in uri.Query.TrimStart('?').Split('&'))
			{
				var eq = part.IndexOf('=');
				var name = System.Uri.UnescapeDataString((eq < 0 ? part : part.Substring(0, eq)).Replace('+', ' '));
				if (name == key)
					return eq < 0 ? "" : System.Uri.UnescapeDataString(part.Substring(eq + 1).Replace('+', ' '));
			}
			return null;
		}

		public override string ToString() => text;
	}

	public class NetworkInfo() : Java.Lang.Object
	{
		public bool IsConnected => true;
		public bool IsConnectedOrConnecting => true;
	}

	/// <summary>One network, always connected (the stand-in runs on the host's network).</summary>
	public class ConnectivityManager() : Java.Lang.Object
	{
		readonly NetworkInfo network = new NetworkInfo();


		public NetworkInfo ActiveNetworkInfo => network;
		[Obsolete]
		public NetworkInfo[] GetAllNetworkInfo() => new[] { network };
	}
}

namespace Android.Telephony
{
	public class TelephonyManager() : Java.Lang.Object
	{
		/// <summary>
		/// These fixed values come back with no permission check, unlike Android, which throws a
		/// SecurityException when READ_PHONE_STATE is not granted.
		/// </summary>
		public string DeviceId => "000000000000000";
		public string SimSerialNumber => "89000000000000000000";
	}
}

namespace Android.Provider
{
	public static class Settings
	{
		public static class Secure
		{
			public const string AndroidId = "android_id";
			/// <summary>
			/// The resolver is ignored and any name but AndroidId gives null here, whereas Android
			/// returns the device's stored value for each setting.
			/// </summary>
			public static string GetString(ContentResolver resolver, string name) => name == AndroidId ? "5374616e64496e30" : null;
		}
	}
}

namespace Android.Webkit
{
	/// <summary>Keeps the page it is given (its text is what a driver reads); no browsing.</summary>
	public class WebView(Context context) : Android.Widget.AbsoluteLayout(context)
	{
		public string Url { get; private set; }
		public string Data { get; private set; }

		/// <summary>The page as plain text.</summary>
		public string Text => Data == null ? null : Android.Text.Html.FromHtml(Data).ToString();
		public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
		{
			Url = baseUrl;
			Data = data;
		}

		public void LoadData(string data, string mimeType, string encoding) => Data = data;
		public override string ToString() => base.ToString() + (Text != null ? " \"" + (Text.Length > 60 ? Text.Substring(0, 60) + "..." : Text) + "\"" : Url != null ? " <" + Url + ">" : "");
	}

}
