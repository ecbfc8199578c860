// Stand-in for Android.Content.Res of Mono.Android: Resources reads the app's Resources/values*/*.xml (through
// the stand-in's ResourceTable) and throws Resources.NotFoundException for a missing resource, as Android does.
using System;
using System.Linq;
using Android.Graphics;
using Android.StandIn;
using Android.Util;

namespace Android.Content.Res
{
	public class Configuration : Java.Lang.Object
	{
		public Java.Util.Locale Locale { get; set; }
	}

	public class Resources() : Java.Lang.Object
	{
		public class NotFoundException : Java.Lang.Exception
		{
			public NotFoundException() { }
			public NotFoundException(string message) : base(message) { }
		}

		readonly Configuration configuration = new Configuration();
		readonly DisplayMetrics metrics = new DisplayMetrics();


		public Configuration Configuration
		{
			get
			{
				configuration.Locale = Droid.CurrentLocale;
				return configuration;
			}
		}

		public DisplayMetrics DisplayMetrics => metrics;
		/// <summary>Changes the locale the values are looked up in (values-&lt;lang&gt;/ before values/).</summary>
		public void UpdateConfiguration(Configuration config, DisplayMetrics displayMetrics)
		{
			// Only the locale is taken: the rest of config and displayMetrics are ignored, whereas
			// Android applies the whole configuration and the metrics.
			if (config?.Locale != null)
				Droid.CurrentLocale = config.Locale;
		}

		static string NameOf(string type, int id)
		{
			var name = ResourceTable.GetName(type, id);
			if (name == null)
				throw new NotFoundException("Resource ID #0x" + id.ToString("x") + " is not a " + type);
			return name;
		}

		/// <summary>
		/// As on Android, the text of a file resource (a layout, a drawable...) is its path in the package.
		/// </summary>
		static string FilePathOf(int id)
		{
			foreach (var type in new[] { "layout", "drawable", "mipmap", "xml", "anim", "animator", "menu", "raw", "transition" })
			{
				var name = ResourceTable.GetName(type, id);
				if (name == null)
					continue;
				var dir = System.IO.Path.Combine(ResourceTable.ResourceDirectory, type);
				var found = System.IO.Directory.Exists(dir) ? System.IO.Directory.GetFiles(dir, name + ".*").FirstOrDefault() : null;
				return "res/" + type + "/" + (found != null ? System.IO.Path.GetFileName(found) : name + ".xml");
			}
			return null;
		}

		public string GetString(int id)
		{
			var fw = ResourceTable.FrameworkString(id);
			if (fw != null)
				return fw;
			var file = FilePathOf(id);
			if (file != null)
				return file;
			// As on Android, an id's value is the boolean false, read as text "false".
			if (ResourceTable.GetName("id", id) != null)
				return "false";
			var name = NameOf("string", id);
			if (!ResourceTable.TryGetValue(v => v.Strings, name, out var s))
				throw new NotFoundException("String resource ID #0x" + id.ToString("x") + " (" + name + ") is not in values/");
			return ResourceTable.ResolveText(s);
		}

		public string GetString(int id, params Java.Lang.Object[] formatArgs)
		{
			return JavaFormat.Format(GetString(id), formatArgs?.Select(Java.Lang.Object.Unbox).ToArray() ?? new object[0]);
		}

		public string[] GetStringArray(int id)
		{
			var name = NameOf("array", id);
			if (!ResourceTable.TryGetValue(v => v.Arrays, name, out var list))
				throw new NotFoundException("Array resource ID #0x" + id.ToString("x") + " (" + name + ") is not in values/");
			return list.Select(ResourceTable.ResolveText).ToArray();
		}

		internal static int ColorValue(int id)
		{
			switch (id)
			{
				case Android.Resource.Color.HoloBlueDark:
					return unchecked((int)0xff0099cc);
				case Android.Resource.Color.HoloBlueLight:
					return unchecked((int)0xff33b5e5);
				case Android.Resource.Color.HoloOrangeLight:
					return unchecked((int)0xffffbb33);
				case Android.Resource.Color.HoloRedLight:
					return unchecked((int)0xffff4444);
				case Android.Resource.Color.HoloGreenLight:
					return unchecked((int)0xff99cc00);
				case Android.Resource.Color.White:
					return -1;
				case Android.Resource.Color.Black:
					return unchecked((int)0xff000000);
				case Android.Resource.Color.Transparent:
					return 0;
			}
			var name = NameOf("color", id);
			if (!ResourceTable.TryGetValue(v => v.Colors, name, out var c))
			{
				var file = ResourceTable.FindFile("color", name);
				if (file == null)
					throw new NotFoundException("Color resource ID #0x" + id.ToString("x") + " (" + name + ") is not in values/");
				// A colour state list: its default (last) item.
				var item = System.Xml.Linq.XDocument.Load(file).Root?.Elements().LastOrDefault();
				c = (string)item?.Attribute(ResourceTable.AndroidNs + "color") ?? "#000000";
			}
			return ResourceTable.ParseColor(c);
		}

		public Color GetColor(int id) => new Color(ColorValue(id));
		public float GetDimension(int id)
		{
			var name = NameOf("dimen", id);
			if (!ResourceTable.TryGetValue(v => v.Dimens, name, out var d))
				throw new NotFoundException("Dimension resource ID #0x" + id.ToString("x") + " (" + name + ") is not in values/");
			return ResourceTable.ParseDimension(d) * metrics.Density;
		}

		/// <summary>
		/// Math.Round takes halves to even (2.5 gives 2) and can give 0 for a small nonzero size,
		/// whereas Android rounds halves away from zero and gives at least 1 pixel then.
		/// </summary>
		public int GetDimensionPixelSize(int id) => (int)Math.Round(GetDimension(id));
		public Android.Graphics.Drawables.Drawable GetDrawable(int id)
		{
			if (!ResourceTable.DrawableExists(id))
				throw new NotFoundException("Drawable resource ID #0x" + id.ToString("x"));
			return new Android.Graphics.Drawables.Drawable(id);
		}

		/// <summary>The id of "name" of type defType ("drawable", "string", ...), or 0 when there is none.</summary>
		public int GetIdentifier(string name, string defType, string defPackage)
		{
			if (string.IsNullOrEmpty(name))
				return 0;
			var type = defType;
			var colon = name.IndexOf(':');
			if (colon >= 0)
				name = name.Substring(colon + 1);
			var slash = name.IndexOf('/');
			if (slash >= 0)
			{
				type = name.Substring(0, slash);
				name = name.Substring(slash + 1);
			}
			if (type == null)
				return 0;
			return ResourceTable.GetId(type, name);
		}
	}
}

namespace Android.StandIn
{
	/// <summary>Java's String.format (%s, %d, %f, %1$s, %.2f, %%, %n) carried out with .NET formatting.</summary>
	public static class JavaFormat
	{
		static readonly System.Text.RegularExpressions.Regex spec = new System.Text.RegularExpressions.Regex(@"%(?:(\d+)\$)?([-#+ 0,(]*)(\d+)?(?:\.(\d+))?([a-zA-Z%])");
		public static string Format(string format, params object[] args)
		{
			var next = 0;
			return spec.Replace(format, m =>
			{
				var conv = m.Groups[5].Value;
				if (conv == "%")
					return "%";
				if (conv == "n")
					return "\n";
				var index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
				// A missing argument becomes null, which %s prints as null and %d or %f as 0,
				// whereas Java's String.format throws MissingFormatArgumentException.
				var arg = index < args.Length ? args[index] : null;
				var precision = m.Groups[4].Success ? int.Parse(m.Groups[4].Value) : -1;
				string text;
				// Numbers are formatted in the invariant culture, whereas Java uses the default
				// locale; any conversion but d and f, %x and %e among them, prints plain text, and
				// the +, space, ( and # flags have no effect.
				switch (char.ToLowerInvariant(conv[0]))
				{
					case 'd':
						text = Convert.ToInt64(arg, System.Globalization.CultureInfo.InvariantCulture).ToString(m.Groups[2].Value.Contains(",") ? "N0" : "D", System.Globalization.CultureInfo.InvariantCulture);
						break;
					case 'f':
						text = Convert.ToDouble(arg, System.Globalization.CultureInfo.InvariantCulture).ToString("F" + (precision < 0 ? 6 : precision), System.Globalization.CultureInfo.InvariantCulture);
						break;
					default:
						text = arg == null ? "null" : Convert.ToString(arg, System.Globalization.CultureInfo.InvariantCulture);
						if (precision >= 0 && text.Length > precision)
							text = text.Substring(0, precision);
						break;
				}
				if (m.Groups[3].Success)
				{
					var width = int.Parse(m.Groups[3].Value);
					text = m.Groups[2].Value.Contains("-") ? text.PadRight(width) : text.PadLeft(width, m.Groups[2].Value.Contains("0") ? '0' : ' ');
				}
				if (char.IsUpper(conv[0]))
					text = text.ToUpperInvariant();
				return text;
			});
		}
	}
}
