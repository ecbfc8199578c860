// Stand-in for Android's layout inflation (LayoutInflater's XML reading): builds views from the app's
// Resources/layout/<name>.xml. Element names map to view classes (TextView -> Android.Widget.TextView,
// android.support.v7.widget.RecyclerView -> Android.Support.V7.Widget.RecyclerView, a custom view by its full class
// name or [Register] name); <include>, <merge>, <fragment> and <view class=".."> are handled.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.StandIn
{
	/// <summary>The attributes of one layout element (any namespace, matched by local name).</summary>
	public sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
	{
		readonly XElement element;
		public XmlAttributeSet(XElement element)
		{
			this.element = element;
		}

		public XElement Element => element;

		/// <summary>The raw value of an attribute by local name (android:, app: or none), or null.</summary>
		public string Get(string localName)
		{
			var a = element.Attribute(ResourceTable.AndroidNs + localName)
				?? element.Attributes().FirstOrDefault(x => x.Name.LocalName == localName);
			return a?.Value;
		}

		/// <summary>A text attribute with @string/ references resolved.</summary>
		public string GetText(string localName) => ResourceTable.ResolveText(Get(localName));
		public bool GetBool(string localName, bool defaultValue)
		{
			var v = Get(localName);
			return v == null ? defaultValue : v == "true";
		}

		public int GetInt(string localName, int defaultValue)
		{
			var v = Get(localName);
			if (v == null)
				return defaultValue;
			if (v.StartsWith("@integer/", StringComparison.Ordinal))
			{
				ResourceTable.TryParseReference(v, out _, out var n);
				if (ResourceTable.TryGetValue(s => s.Integers, n, out var iv))
					v = iv;
			}
			return int.TryParse(v, out var i) ? i : defaultValue;
		}

		/// <summary>
		/// Always gives LinearLayout.LayoutParams, whatever the parent type, and treats a missing
		/// width or height as wrap_content; Android builds them through the parent's
		/// generateLayoutParams and throws when layout_width or layout_height is missing.
		/// </summary>
		public ViewGroup.LayoutParams LayoutParams()
		{
			var w = Get("layout_width");
			var h = Get("layout_height");
			if (w == null && h == null)
				return null;
			var weight = Get("layout_weight");
			var lp = new LinearLayout.LayoutParams(Size(w), Size(h));
			if (weight != null)
				float.TryParse(weight, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out lp.Weight);
			foreach (var g in (Get("layout_gravity") ?? "").Split('|'))
			{
				if (Enum.TryParse<GravityFlags>(g.Replace("_", ""), true, out var flag))
					lp.Gravity |= flag;
			}
			return lp;
		}

		static int Size(string v)
		{
			switch (v)
			{
				case null:
				case "wrap_content":
					return ViewGroup.LayoutParams.WrapContent;
				case "match_parent":
				case "fill_parent":
					return ViewGroup.LayoutParams.MatchParent;
				default:
					return (int)ResourceTable.ParseDimension(v);
			}
		}

		public string GetAttributeValue(string ns, string name) => (ns == null ? element.Attribute(name) : element.Attribute(XName.Get(name, ns)))?.Value;
	}

	public static class Inflater
	{
		static readonly ConcurrentDictionary<string, Type> viewTypes = new ConcurrentDictionary<string, Type>();

		/// <summary>LayoutInflater.Inflate: builds the layout; attaches to root when asked; returns root when attached.</summary>
		public static View Inflate(Context context, int layoutId, ViewGroup root, bool attachToRoot)
		{
			var builtin = Builtin(context, layoutId);
			if (builtin != null)
				return Attach(builtin, root, attachToRoot, null);
			var xml = ResourceTable.LoadXml("layout", layoutId);
			try
			{
				return InflateElement(context, xml, root, attachToRoot);
			}
			catch (InflateException)
			{
				throw;
			}
			catch (Android.Content.Res.Resources.NotFoundException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new InflateException("Binary XML file layout/" + ResourceTable.GetName("layout", layoutId) + ": " + ex.Message, ex);
			}
		}

		static View Attach(View view, ViewGroup root, bool attachToRoot, ViewGroup.LayoutParams lp)
		{
			if (root != null && attachToRoot)
			{
				root.AddView(view, -1, lp ?? view.LayoutParameters);
				return root;
			}
			return view;
		}

		static View InflateElement(Context context, XElement xml, ViewGroup root, bool attachToRoot)
		{
			if (xml.Name.LocalName == "merge")
			{
				if (root == null || !attachToRoot)
					throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
				InflateChildren(context, xml, root);
				return root;
			}
			var view = CreateView(context, xml, root);
			if (view is ViewGroup group)
				InflateChildren(context, xml, group);
			view.FinishInflate();
			return Attach(view, root, attachToRoot, null);
		}

		static void InflateChildren(Context context, XElement xml, ViewGroup parent)
		{
			foreach (var child in xml.Elements())
			{
				var name = child.Name.LocalName;
				// requestFocus and tag elements are simply skipped here; Android requests focus
				// for the enclosing view, or sets a tag on it.
				if (name == "requestFocus" || name == "tag")
					continue;
				if (name == "include")
				{
					var layout = (string)child.Attribute("layout");
					var id = ResourceTable.ResolveReference(layout);
					if (id == 0)
						throw new InflateException("<include> of an unknown layout " + layout);
					var includedXml = ResourceTable.LoadXml("layout", id);
					if (includedXml.Name.LocalName == "merge")
					{
						InflateChildren(context, includedXml, parent);
						continue;
					}
					var included = CreateView(context, includedXml, parent);
					if (included is ViewGroup ig)
						InflateChildren(context, includedXml, ig);
					included.FinishInflate();
					var a = new XmlAttributeSet(child);
					if (a.Get("id") != null)
						included.Id = ResourceTable.ResolveReference(a.Get("id"));
					if (a.Get("visibility") == "gone")
						included.Visibility = ViewStates.Gone;
					else if (a.Get("visibility") == "invisible")
						included.Visibility = ViewStates.Invisible;
					parent.AddView(included, -1, a.LayoutParams() ?? included.LayoutParameters);
					continue;
				}
				if (name == "fragment")
				{
					// Here a FrameLayout holder takes the fragment's id and layout params; in
					// Android the fragment's own view goes into the layout under that id.
					var a = new XmlAttributeSet(child);
					var holder = new FrameLayout(context);
					holder.attributesApplied = true;
					if (a.Get("id") != null)
						holder.Id = ResourceTable.ResolveReference(a.Get("id"));
					holder.LayoutParameters = a.LayoutParams();
					parent.AddView(holder);
					var className = a.Get("name") ?? a.Get("class");
					Droid.AddLayoutFragment(context, className, holder, a.Get("tag"));
					continue;
				}
				var view = CreateView(context, child, parent);
				parent.AddView(view);
				if (view is ViewGroup group)
					InflateChildren(context, child, group);
				view.FinishInflate();
			}
		}

		static View CreateView(Context context, XElement xml, ViewGroup parent)
		{
			var name = xml.Name.LocalName;
			if (name == "view")
				name = (string)xml.Attribute("class");
			var type = ResolveViewType(name);
			var attrs = new XmlAttributeSet(xml);
			View view;
			var ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
			try
			{
				if (ctor != null)
					view = (View)ctor.Invoke(new object[] { context, attrs });
				else
				{
					// This stub falls back to a (Context) constructor; Android's LayoutInflater
					// needs the (Context, AttributeSet) constructor and fails without it.
					ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context) }, null);
					if (ctor == null)
						throw new InflateException("Binary XML file: Error inflating class " + name + ": no (Context, IAttributeSet) or (Context) constructor");
					view = (View)ctor.Invoke(new object[] { context });
				}
			}
			catch (TargetInvocationException tie)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(tie.InnerException).Throw();
				throw;
			}
			view.ApplyAttributeSet(attrs);
			return view;
		}

		/// <summary>The .NET type of a layout element name.</summary>
		public static Type ResolveViewType(string name)
		{
			return viewTypes.GetOrAdd(name, n =>
			{
				var stand = typeof(View).Assembly;
				if (!n.Contains("."))
				{
					foreach (var ns in new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." })
					{
						var t = stand.GetType(ns + n, false);
						if (t != null)
							return t;
					}
				}
				else
				{
					// android.support.v7.widget.RecyclerView -> Android.Support.V7.Widget.RecyclerView
					var parts = n.Split('.');
					var pascal = string.Join(".", parts.Select(p => p.Length == 0 ? p : char.ToUpperInvariant(p[0]) + p.Substring(1)));
					var t = stand.GetType(pascal, false) ?? stand.GetType(n, false);
					if (t != null)
						return t;
					foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
					{
						if (asm.IsDynamic)
							continue;
						t = asm.GetType(n, false) ?? asm.GetType(pascal, false) ?? asm.GetType(n, false, true);
						if (t != null && typeof(View).IsAssignableFrom(t))
							return t;
					}
					foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
					{
						if (asm.IsDynamic || asm == stand)
							continue;
						Type[] types;
						try
						{
							types = asm.GetTypes();
						}
						catch (ReflectionTypeLoadException e)
						{
							types = e.Types.Where(x => x != null).ToArray();
						}
						foreach (var c in types)
						{
							if (!typeof(View).IsAssignableFrom(c))
								continue;
							var reg = c.GetCustomAttribute<Android.Runtime.RegisterAttribute>(false);
							if (reg != null && (reg.Name == n || reg.Name.Replace('/', '.') == n))
								return c;
						}
					}
				}
				throw new InflateException("Binary XML file: Error inflating class " + n + ": no such view class");
			});
		}

		/// <summary>The framework layouts the app names (android.R.layout.simple_*): a TextView with id text1.</summary>
		static View Builtin(Context context, int layoutId)
		{
			switch (layoutId)
			{
				case Android.Resource.Layout.SimpleListItem1:
				case Android.Resource.Layout.SimpleSpinnerItem:
				case Android.Resource.Layout.SimpleSpinnerDropDownItem:
				case Android.Resource.Layout.SimpleDropDownItem1Line:
					return new TextView(context) { Id = Android.Resource.Id.Text1 };
				case Android.Resource.Layout.SimpleListItemSingleChoice:
					return new CheckedTextView(context) { Id = Android.Resource.Id.Text1 };
				// Here this is a plain LinearLayout of two TextViews; Android inflates its
				// framework layout resource instead.
				case Android.Resource.Layout.SimpleListItem2:
					var l = new LinearLayout(context);
					l.AddView(new TextView(context) { Id = Android.Resource.Id.Text1 });
					l.AddView(new TextView(context) { Id = Android.Resource.Id.Text2 });
					return l;
			}
			return null;
		}
	}
}
