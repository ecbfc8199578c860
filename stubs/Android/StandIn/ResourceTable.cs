// Stand-in for Android's resource table (aapt's resources.arsc and the packaged res/ folders): maps ids to names
// through the app's generated `Resource` class (found by reflection), reads Resources/values*/*.xml and finds
// the files of Resources/<type>*/<name>.(xml|axml|png|...) beside the app assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.StandIn
{
	public static class ResourceTable
	{
		public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
		static readonly object gate = new object();
		static Type appResourceType;
		static string resourceDirectory;
		static Dictionary<string, Dictionary<int, string>> idToName;
		static bool idsHaveApp;
		static Dictionary<string, Dictionary<string, int>> nameToId;
		static readonly Dictionary<string, ValueSet> values = new Dictionary<string, ValueSet>(StringComparer.OrdinalIgnoreCase);
		static int nextDynamicId = 0x7f700000;
		static Dictionary<string, Dictionary<string, string>> files;
		static readonly Dictionary<string, XElement> xmlCache = new Dictionary<string, XElement>();

		/// <summary>The resource type names of Android (as in @type/name) and the nested class of `Resource` for each.</summary>
		static readonly Dictionary<string, string> typeClasses = new Dictionary<string, string>
		{
			["anim"] = "Animation",
			["animator"] = "Animator",
			["array"] = "Array",
			["attr"] = "Attribute",
			["bool"] = "Boolean",
			["color"] = "Color",
			["dimen"] = "Dimension",
			["drawable"] = "Drawable",
			["id"] = "Id",
			["integer"] = "Integer",
			["layout"] = "Layout",
			["menu"] = "Menu",
			["mipmap"] = "Mipmap",
			["plurals"] = "Plurals",
			["raw"] = "Raw",
			["string"] = "String",
			["style"] = "Style",
			["styleable"] = "Styleable",
			["transition"] = "Transition",
			["xml"] = "Xml",
		};

		public sealed class ValueSet
		{
			public readonly Dictionary<string, string> Strings = new Dictionary<string, string>();
			public readonly Dictionary<string, string> Colors = new Dictionary<string, string>();
			public readonly Dictionary<string, string> Dimens = new Dictionary<string, string>();
			public readonly Dictionary<string, string> Integers = new Dictionary<string, string>();
			public readonly Dictionary<string, string> Bools = new Dictionary<string, string>();
			public readonly Dictionary<string, string> Drawables = new Dictionary<string, string>();
			public readonly Dictionary<string, List<string>> Arrays = new Dictionary<string, List<string>>();
			public readonly Dictionary<string, XElement> Styles = new Dictionary<string, XElement>();
			public readonly HashSet<string> Ids = new HashSet<string>();
		}

		/// <summary>The app's generated Resource class (e.g. GUIAndroid.Resource). Found by reflection unless set.</summary>
		public static Type AppResourceType
		{
			get
			{
				if (appResourceType == null)
					appResourceType = FindAppResourceType();
				return appResourceType;
			}
			set
			{
				lock (gate)
				{
					appResourceType = value;
					idToName = null;
					nameToId = null;
				}
			}
		}

		/// <summary>The folder holding layout/, values/, ... Default: "Resources" beside the app assembly or the program.</summary>
		public static string ResourceDirectory
		{
			get
			{
				if (resourceDirectory == null)
				{
					var candidates = new List<string>();
					var asm = AppResourceType?.Assembly;
					if (asm != null && !string.IsNullOrEmpty(asm.Location))
						candidates.Add(Path.Combine(Path.GetDirectoryName(asm.Location), "Resources"));
					candidates.Add(Path.Combine(AppContext.BaseDirectory, "Resources"));
					var found = candidates.FirstOrDefault(Directory.Exists);
					if (found == null)
						return candidates.Last();
					resourceDirectory = found;
				}
				return resourceDirectory;
			}
			set
			{
				lock (gate)
				{
					resourceDirectory = value;
					values.Clear();
					files = null;
					xmlCache.Clear();
				}
			}
		}

		static Type FindAppResourceType()
		{
			var assemblies = new List<Assembly>();
			if (Droid.AppAssembly != null)
				assemblies.Add(Droid.AppAssembly);
			var entry = Assembly.GetEntryAssembly();
			if (entry != null)
				assemblies.Add(entry);
			assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies());
			foreach (var asm in assemblies)
			{
				var t = asm.GetType("GUIAndroid.Resource", false);
				if (t != null)
					return t;
			}
			foreach (var asm in assemblies.Distinct())
			{
				if (asm == typeof(ResourceTable).Assembly || asm.IsDynamic)
					continue;
				Type[] types;
				try
				{
					types = asm.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types.Where(t => t != null).ToArray();
				}
				var t = types.FirstOrDefault(x => x.Name == "Resource" && x.GetNestedType("Layout") != null && x.GetNestedType("Id") != null
					&& types.Any(a => typeof(Android.App.Activity).IsAssignableFrom(a)));
				if (t != null)
					return t;
			}
			return null;
		}

		/// <summary>Builds the id tables; until the app's Resource class is found (its assembly loaded) it looks again on each use.</summary>
		static void EnsureIds()
		{
			if (idToName != null && (idsHaveApp || AppResourceType == null))
				return;
			lock (gate)
			{
				if (idToName != null && (idsHaveApp || AppResourceType == null))
					return;
				var byId = new Dictionary<string, Dictionary<int, string>>();
				var byName = new Dictionary<string, Dictionary<string, int>>();
				foreach (var kv in typeClasses)
				{
					var ids = new Dictionary<int, string>();
					var names = new Dictionary<string, int>();
					byId[kv.Key] = ids;
					byName[kv.Key] = names;
					foreach (var holder in new[] { AppResourceType, typeof(Android.Resource) })
					{
						var nested = holder?.GetNestedType(kv.Value);
						if (nested == null)
							continue;
						var framework = holder == typeof(Android.Resource);
						foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
						{
							if (f.FieldType != typeof(int))
								continue;
							var id = (int)f.GetValue(null);
							var name = framework ? "android:" + FrameworkName(f.Name) : f.Name;
							if (!ids.ContainsKey(id))
								ids[id] = name;
							if (!names.ContainsKey(name))
								names[name] = id;
						}
					}
				}
				nameToId = byName;
				idToName = byId;
				idsHaveApp = AppResourceType != null;
			}
		}

		/// <summary>Android.Resource's C# names (SimpleListItem1) to their Android names (simple_list_item_1).</summary>
		static string FrameworkName(string name)
		{
			var sb = new System.Text.StringBuilder();
			for (var i = 0; i < name.Length; i++)
			{
				var c = name[i];
				if (i > 0 && (char.IsUpper(c) || (char.IsDigit(c) && !char.IsDigit(name[i - 1]))))
					sb.Append('_');
				sb.Append(char.ToLowerInvariant(c));
			}
			return sb.ToString();
		}

		/// <summary>The name of a resource id of the given type ("layout", "id", ...), or null.</summary>
		public static string GetName(string type, int id)
		{
			EnsureIds();
			if (idToName.TryGetValue(type, out var map) && map.TryGetValue(id, out var name))
				return name;
			return null;
		}

		/// <summary>Finds the type and name of an id, whatever its type.</summary>
		public static bool TryGetTypeAndName(int id, out string type, out string name)
		{
			EnsureIds();
			foreach (var kv in idToName)
			{
				if (kv.Value.TryGetValue(id, out name))
				{
					type = kv.Key;
					return true;
				}
			}
			type = null;
			name = null;
			return false;
		}

		/// <summary>The id of a named resource, or 0.</summary>
		public static int GetId(string type, string name)
		{
			EnsureIds();
			if (!nameToId.TryGetValue(type, out var map))
				return 0;
			if (map.TryGetValue(name, out var id))
				return id;
			// After an exact miss, this stub also accepts a name that differs only in letter case,
			// which Android's lookup by name does not.
			foreach (var kv in map)
				if (string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase))
					return kv.Value;
			return 0;
		}

		/// <summary>The id of a named resource; an id the Resource class lacks (e.g. a new @+id/) gets a fresh number.</summary>
		public static int GetOrCreateId(string type, string name)
		{
			var id = GetId(type, name);
			if (id != 0)
				return id;
			lock (gate)
			{
				id = nextDynamicId++;
				nameToId[type][name] = id;
				idToName[type][id] = name;
			}
			return id;
		}

		/// <summary>Resolves "@type/name", "@+id/name", "@android:type/name" or "?attr" to an id (0 if unknown).</summary>
		public static int ResolveReference(string reference)
		{
			if (!TryParseReference(reference, out var type, out var name))
				return 0;
			if (type == "id" && reference.StartsWith("@+", StringComparison.Ordinal))
				return GetOrCreateId("id", name);
			return GetId(type, name);
		}

		public static bool TryParseReference(string reference, out string type, out string name)
		{
			type = null;
			name = null;
			if (string.IsNullOrEmpty(reference) || (reference[0] != '@' && reference[0] != '?'))
				return false;
			var s = reference.Substring(1).TrimStart('+', '*');
			var framework = s.StartsWith("android:", StringComparison.Ordinal);
			if (framework)
				s = s.Substring(8);
			var slash = s.IndexOf('/');
			if (slash < 0)
				return false;
			type = s.Substring(0, slash);
			name = (framework ? "android:" : "") + s.Substring(slash + 1);
			return true;
		}

		// ---- values -----------------------------------------------------------------------------------------

		/// <summary>The values of values/ (qualifier "") or of values-&lt;qualifier&gt;/ (e.g. "ru").</summary>
		public static ValueSet GetValues(string qualifier)
		{
			lock (gate)
			{
				if (values.TryGetValue(qualifier ?? "", out var set))
					return set;
				set = new ValueSet();
				var dir = Path.Combine(ResourceDirectory, string.IsNullOrEmpty(qualifier) ? "values" : "values-" + qualifier);
				if (Directory.Exists(dir))
				{
					foreach (var file in Directory.GetFiles(dir, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
						LoadValues(set, XDocument.Load(file).Root);
				}
				values[qualifier ?? ""] = set;
				return set;
			}
		}

		static void LoadValues(ValueSet set, XElement root)
		{
			if (root == null)
				return;
			foreach (var e in root.Elements())
			{
				var name = (string)e.Attribute("name");
				if (name == null)
					continue;
				var kind = e.Name.LocalName;
				if (kind == "item")
					kind = (string)e.Attribute("type") ?? "item";
				switch (kind)
				{
					case "string":
						set.Strings[name] = InnerText(e);
						break;
					case "color":
						set.Colors[name] = e.Value.Trim();
						break;
					case "dimen":
						set.Dimens[name] = e.Value.Trim();
						break;
					case "integer":
						set.Integers[name] = e.Value.Trim();
						break;
					case "bool":
						set.Bools[name] = e.Value.Trim();
						break;
					case "drawable":
						set.Drawables[name] = e.Value.Trim();
						break;
					case "id":
						set.Ids.Add(name);
						break;
					case "string-array":
					case "integer-array":
					case "array":
						set.Arrays[name] = e.Elements("item").Select(InnerText).ToList();
						break;
					case "plurals":
						var other = e.Elements("item").FirstOrDefault(i => (string)i.Attribute("quantity") == "other") ?? e.Elements("item").FirstOrDefault();
						if (other != null)
							set.Strings[name] = InnerText(other);
						break;
					case "style":
						set.Styles[name] = e;
						break;
				}
			}
		}

		/// <summary>The text of a string resource as aapt would store it: quotes and escapes handled, inner markup dropped.</summary>
		static string InnerText(XElement e)
		{
			var raw = string.Concat(e.Nodes().Select(n => n is XText t ? t.Value : (n as XElement)?.Value ?? ""));
			raw = raw.Trim();
			if (raw.Length >= 2 && raw[0] == '"' && raw[raw.Length - 1] == '"')
				raw = raw.Substring(1, raw.Length - 2);
			else
				raw = System.Text.RegularExpressions.Regex.Replace(raw, @"\s+", " ");
			var sb = new System.Text.StringBuilder();
			for (var i = 0; i < raw.Length; i++)
			{
				var c = raw[i];
				if (c == '\\' && i + 1 < raw.Length)
				{
					var n = raw[++i];
					switch (n)
					{
						case 'n':
							sb.Append('\n');
							break;
						case 't':
							sb.Append('\t');
							break;
						case 'u':
							if (i + 4 < raw.Length)
							{
								sb.Append((char)Convert.ToInt32(raw.Substring(i + 1, 4), 16));
								i += 4;
							}
							break;
						default:
							sb.Append(n);
							break;
					}
				}
				else
					sb.Append(c);
			}
			return sb.ToString();
		}

		/// <summary>Looks a value up in values-&lt;locale&gt; first, then in values/.</summary>
		public static bool TryGetValue<T>(Func<ValueSet, Dictionary<string, T>> pick, string name, out T value)
		{
			foreach (var q in LocaleQualifiers())
			{
				if (pick(GetValues(q)).TryGetValue(name, out value))
					return true;
			}
			value = default(T);
			return false;
		}

		static IEnumerable<string> LocaleQualifiers()
		{
			var locale = Droid.CurrentLocale;
			if (locale != null && locale.Language.Length > 0)
			{
				if (locale.Country.Length > 0)
					yield return locale.Language + "-r" + locale.Country;
				yield return locale.Language;
			}
			yield return "";
		}

		// ---- files ------------------------------------------------------------------------------------------

		/// <summary>The file of a file resource (layout, menu, drawable, anim, xml, raw...), searching &lt;type&gt;*/ folders.</summary>
		public static string FindFile(string type, string name)
		{
			lock (gate)
			{
				if (files == null)
				{
					// type -> stem -> file; a folder without qualifiers wins over values-like "type-xx" ones.
					files = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
					var dir = ResourceDirectory;
					var folders = Directory.Exists(dir) ? Directory.GetDirectories(dir).OrderByDescending(d => d.Length) : Enumerable.Empty<string>();
					foreach (var folder in folders)
					{
						var f = Path.GetFileName(folder);
						var t = f.Split('-')[0];
						if (!files.TryGetValue(t, out var map))
							files[t] = map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						foreach (var file in Directory.GetFiles(folder))
							map[Path.GetFileName(file).Split('.')[0]] = file;
					}
				}
				return files.TryGetValue(type, out var m) && m.TryGetValue(name, out var path) ? path : null;
			}
		}

		/// <summary>Loads the XML of a file resource by id; throws Resources.NotFoundException as Android does.</summary>
		public static XElement LoadXml(string type, int id)
		{
			var name = GetName(type, id);
			if (name == null)
				throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x") + " (" + type + ")");
			var file = FindFile(type, name);
			if (file == null)
				throw new Android.Content.Res.Resources.NotFoundException("Resource " + type + "/" + name + " (#0x" + id.ToString("x") + ") has no file in " + ResourceDirectory);
			lock (gate)
			{
				if (!xmlCache.TryGetValue(file, out var root))
					xmlCache[file] = root = XDocument.Load(file).Root;
				return root;
			}
		}

		/// <summary>True when a drawable id names a file (drawable*/, mipmap*/) or a values entry (drawable or color).</summary>
		public static bool DrawableExists(int id)
		{
			if (id == 0 || (uint)id < 0x7f000000)
				return true;
			if (!TryGetTypeAndName(id, out var type, out var name))
				return false;
			if (type == "color")
				return TryGetValue(v => v.Colors, name, out _) || FindFile("color", name) != null;
			if (FindFile(type, name) != null)
				return true;
			if (type == "drawable")
				return FindFile("mipmap", name) != null || TryGetValue(v => v.Drawables, name, out _);
			return false;
		}

		/// <summary>Resolves a value that may be a reference (@string/x) into its text.</summary>
		public static string ResolveText(string value)
		{
			if (value == null)
				return null;
			if (value.StartsWith("@string/", StringComparison.Ordinal) || value.StartsWith("@android:string/", StringComparison.Ordinal))
			{
				TryParseReference(value, out _, out var name);
				if (name.StartsWith("android:", StringComparison.Ordinal))
					return FrameworkStrings.TryGetValue(name.Substring(8), out var fw) ? fw : name.Substring(8);
				if (TryGetValue(v => v.Strings, name, out var s))
					return ResolveText(s);
				throw new Android.Content.Res.Resources.NotFoundException("String resource " + name + " is not in " + ResourceDirectory + "/values");
			}
			if (value.StartsWith("\\@", StringComparison.Ordinal) || value.StartsWith("\\?", StringComparison.Ordinal))
				return value.Substring(1);
			return value;
		}

		static readonly Dictionary<string, string> FrameworkStrings = new Dictionary<string, string>
		{
			["cancel"] = "Cancel",
			["ok"] = "OK",
			["yes"] = "Yes",
			["no"] = "No",
		};

		internal static string FrameworkString(int id)
		{
			var name = GetName("string", id);
			if (name != null && name.StartsWith("android:", StringComparison.Ordinal) && FrameworkStrings.TryGetValue(name.Substring(8), out var s))
				return s;
			return null;
		}

		/// <summary>Parses a colour value (#RGB, #ARGB, #RRGGBB, #AARRGGBB, @color/x, @android:color/x) to ARGB.</summary>
		public static int ParseColor(string value)
		{
			value = value?.Trim();
			if (string.IsNullOrEmpty(value))
				throw new FormatException("empty colour");
			if (value[0] == '@' || value[0] == '?')
			{
				TryParseReference(value, out _, out var name);
				if (name.StartsWith("android:", StringComparison.Ordinal))
					return value.Contains("black") ? unchecked((int)0xff000000) : value.Contains("white") ? -1 : 0;
				if (TryGetValue(v => v.Colors, name, out var c))
					return ParseColor(c);
				throw new Android.Content.Res.Resources.NotFoundException("Color resource " + name);
			}
			if (value[0] != '#')
				throw new FormatException("Unknown color " + value);
			var hex = value.Substring(1);
			if (hex.Length == 3 || hex.Length == 4)
				hex = string.Concat(hex.Select(ch => new string(ch, 2)));
			var v = Convert.ToUInt32(hex, 16);
			if (hex.Length == 6)
				v |= 0xff000000;
			return unchecked((int)v);
		}

		/// <summary>Parses a dimension ("16dp", "12sp", "3px", "@dimen/x") to pixels at density 1.</summary>
		public static float ParseDimension(string value)
		{
			value = value?.Trim() ?? "";
			if (value.StartsWith("@", StringComparison.Ordinal))
			{
				TryParseReference(value, out _, out var name);
				if (TryGetValue(v => v.Dimens, name, out var d))
					return ParseDimension(d);
				throw new Android.Content.Res.Resources.NotFoundException("Dimension resource " + name);
			}
			// The unit is dropped and only the leading number counts, so "2in", "5mm" and "10pt"
			// give 2, 5 and 10, and text with no leading number gives 0. Android instead scales
			// in, mm and pt by the screen's dots per inch.
			var digits = new string(value.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
			float.TryParse(digits, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var f);
			return f;
		}
	}
}
