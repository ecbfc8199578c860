// Stand-in for the rest of Android.Views of Mono.Android: LayoutInflater (building views from the app's layout
// files), options menus (IMenu/IMenuItem and MenuInflater reading Resources/menu/*.xml), Window, ContextThemeWrapper.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.StandIn;

namespace Android.Views
{
	/// <summary>
	/// Builds menus from menu XML into item lists that keep their state. It inflates layouts with
	/// the current view context swapped in only for the duration of the call, and it keeps window
	/// flags as plain bit sets.
	/// </summary>
	public class ContextThemeWrapper : ContextWrapper
	{
		public ContextThemeWrapper() { }
		/// <summary>
		/// The theme id is ignored and no theme is applied, unlike Android.
		/// </summary>
		public ContextThemeWrapper(Context baseContext, int themeResId) : base(baseContext) { }
	}

	public class LayoutInflater : Java.Lang.Object
	{
		readonly Context context;
		internal LayoutInflater(Context context)
		{
			this.context = context;
		}

		public Context Context => context;
		public static LayoutInflater From(Context context)
		{
			if (context == null)
				throw new ArgumentNullException(nameof(context));
			return (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
		}

		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var previous = Droid.CurrentContextForViews;
			Droid.CurrentContextForViews = context;
			try
			{
				return Inflater.Inflate(context, resource, root, attachToRoot);
			}
			finally
			{
				Droid.CurrentContextForViews = previous;
			}
		}
	}

	public interface IMenu : IJavaObject
	{
		IMenuItem Add(int groupId, int itemId, int order, string title);
		IMenuItem Add(string title);
		void Clear();
		IMenuItem FindItem(int id);
		IMenuItem GetItem(int index);
		bool HasVisibleItems { get; }
		void RemoveItem(int id);
		void SetGroupVisible(int group, bool visible);
		int Size();
	}

	public interface ISubMenu : IMenu { }
	public interface IMenuItem : IJavaObject
	{
		View ActionView { get; }
		int GroupId { get; }
		bool HasSubMenu { get; }
		Drawable Icon { get; }
		bool IsCheckable { get; }
		bool IsChecked { get; }
		bool IsEnabled { get; }
		bool IsVisible { get; }
		int ItemId { get; }
		int Order { get; }
		ISubMenu SubMenu { get; }
		string Title { get; }
		Java.Lang.ICharSequence TitleFormatted { get; }
		IMenuItem SetActionView(View view);
		IMenuItem SetActionView(int resId);
		IMenuItem SetCheckable(bool checkable);
		IMenuItem SetChecked(bool @checked);
		IMenuItem SetEnabled(bool enabled);
		IMenuItem SetIcon(int iconRes);
		IMenuItem SetIcon(Drawable icon);
		IMenuItem SetTitle(string title);
		IMenuItem SetTitle(int title);
		IMenuItem SetVisible(bool visible);
	}

	public class MenuInflater : Java.Lang.Object
	{
		readonly Context context;
		public MenuInflater(Context context)
		{
			this.context = context;
		}

		/// <summary>Adds the items of Resources/menu/&lt;name&gt;.xml to the menu.</summary>
		public void Inflate(int menuRes, IMenu menu)
		{
			var xml = ResourceTable.LoadXml("menu", menuRes);
			Fill((OptionsMenu)menu, xml, 0);
		}

		void Fill(OptionsMenu menu, XElement xml, int groupId)
		{
			foreach (var e in xml.Elements())
			{
				var a = new XmlAttributeSet(e);
				if (e.Name.LocalName == "group")
				{
					var gid = a.Get("id") != null ? ResourceTable.ResolveReference(a.Get("id")) : 0;
					Fill(menu, e, gid);
					if (a.Get("visible") == "false")
						menu.SetGroupVisible(gid, false);
					continue;
				}
				if (e.Name.LocalName != "item")
					continue;
				var id = a.Get("id") != null ? ResourceTable.ResolveReference(a.Get("id")) : 0;
				var item = new OptionsMenuItem(context, id) { GroupIdValue = groupId, OrderValue = a.GetInt("orderInCategory", 0) };
				if (a.Get("title") != null)
					item.SetTitle(a.GetText("title"));
				if (a.Get("icon") != null)
					item.SetIcon(ResourceTable.ResolveReference(a.Get("icon")));
				item.SetVisible(a.GetBool("visible", true));
				item.SetEnabled(a.GetBool("enabled", true));
				item.SetCheckable(a.GetBool("checkable", false));
				item.SetChecked(a.GetBool("checked", false));
				var actionLayout = a.Get("actionLayout");
				if (actionLayout != null)
				{
					var layoutId = ResourceTable.ResolveReference(actionLayout);
					if (layoutId == 0)
						throw new Android.Content.Res.Resources.NotFoundException("Layout " + actionLayout);
					item.SetActionView(layoutId);
				}
				var actionViewClass = a.Get("actionViewClass");
				if (actionViewClass != null)
				{
					var t = Inflater.ResolveViewType(actionViewClass);
					item.SetActionView((View)Activator.CreateInstance(t, context));
				}
				var sub = e.Element("menu");
				if (sub != null)
				{
					item.Sub = new OptionsMenu(context);
					Fill(item.Sub, sub, 0);
				}
				menu.Add(item);
			}
		}
	}

	[Flags]
	public enum WindowManagerFlags
	{
		KeepScreenOn = 0x80,
		Fullscreen = 0x400,
		Secure = 0x2000,
		DrawsSystemBarBackgrounds = unchecked((int)0x80000000),
		TranslucentStatus = 0x4000000,
	}

	[Flags]
	public enum SoftInput
	{
		StateUnspecified = 0,
		StateUnchanged = 1,
		StateHidden = 2,
		StateAlwaysHidden = 3,
		StateVisible = 4,
		StateAlwaysVisible = 5,
		AdjustUnspecified = 0,
		AdjustResize = 16,
		AdjustPan = 32,
		AdjustNothing = 48,
	}

	public class Window(View decorView) : Java.Lang.Object
	{
		public View DecorView { get; } = decorView;
		public WindowManagerFlags Flags { get; private set; }
		public SoftInput SoftInputMode { get; private set; }

		public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
		public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
		public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);
		public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;
	}
}

namespace Android.StandIn
{
	using Android.Views;

	/// <summary>The options menu of a screen: a list of items that keep their state.</summary>
	public class OptionsMenu : Java.Lang.Object, ISubMenu
	{
		readonly Context context;
		readonly List<OptionsMenuItem> items = new List<OptionsMenuItem>();
		public OptionsMenu(Context context)
		{
			this.context = context;
		}

		public IReadOnlyList<OptionsMenuItem> Items => items;

		/// <summary>Every item, including those of submenus.</summary>
		public IEnumerable<OptionsMenuItem> AllItems => items.SelectMany(i => new[] { i }.Concat(i.Sub?.AllItems ?? Enumerable.Empty<OptionsMenuItem>()));
		public IMenuItem Add(int groupId, int itemId, int order, string title)
		{
			var item = new OptionsMenuItem(context, itemId) { GroupIdValue = groupId, OrderValue = order };
			item.SetTitle(title);
			// Items stay in the order they were added, whereas Android's menu sorts them by their
			// order value.
			items.Add(item);
			return item;
		}

		public IMenuItem Add(string title) => Add(0, 0, 0, title);
		internal void Add(OptionsMenuItem item) => items.Add(item);
		public void Clear() => items.Clear();
		public IMenuItem FindItem(int id)
		{
			foreach (var i in items)
			{
				if (i.ItemId == id)
					return i;
				var sub = i.Sub?.FindItem(id);
				if (sub != null)
					return sub;
			}
			return null;
		}

		public IMenuItem GetItem(int index) => items[index];
		public bool HasVisibleItems => items.Any(i => i.IsVisible);
		/// <summary>
		/// Removes every item with the id, whereas Android removes only the first one.
		/// </summary>
		public void RemoveItem(int id) => items.RemoveAll(i => i.ItemId == id);
		public void SetGroupVisible(int group, bool visible)
		{
			foreach (var i in items.Where(i => i.GroupId == group))
				i.SetVisible(visible);
		}

		public int Size() => items.Count;
	}

	public class OptionsMenuItem : Java.Lang.Object, IMenuItem
	{
		readonly Context context;
		string title;
		bool visible = true;
		bool enabled = true;
		bool checkable;
		bool isChecked;

		internal OptionsMenuItem(Context context, int id)
		{
			this.context = context;
			ItemId = id;
		}

		internal int GroupIdValue;
		internal int OrderValue;
		internal OptionsMenu Sub;
		public View ActionView { get; private set; }
		public int GroupId => GroupIdValue;
		public bool HasSubMenu => Sub != null;
		public Drawable Icon { get; private set; }
		public int IconResource { get; private set; }
		public bool IsCheckable => checkable;
		public bool IsChecked => isChecked;
		public bool IsEnabled => enabled;
		public bool IsVisible => visible;
		public int ItemId { get; }
		public int Order => OrderValue;
		public ISubMenu SubMenu => Sub;
		public string Title => title;
		public Java.Lang.ICharSequence TitleFormatted => title == null ? null : new Java.Lang.String(title);
		public IMenuItem SetActionView(View view)
		{
			ActionView = view;
			return this;
		}

		public IMenuItem SetActionView(int resId)
		{
			ActionView = LayoutInflater.From(context).Inflate(resId, null);
			return this;
		}

		public IMenuItem SetCheckable(bool value)
		{
			checkable = value;
			return this;
		}

		public IMenuItem SetChecked(bool value)
		{
			isChecked = value;
			return this;
		}

		public IMenuItem SetEnabled(bool value)
		{
			enabled = value;
			return this;
		}

		public IMenuItem SetIcon(int iconRes)
		{
			if (!ResourceTable.DrawableExists(iconRes))
				throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + iconRes.ToString("x"));
			IconResource = iconRes;
			Icon = new Drawable(iconRes);
			return this;
		}

		public IMenuItem SetIcon(Drawable icon)
		{
			Icon = icon;
			IconResource = icon?.ResourceId ?? 0;
			return this;
		}

		public IMenuItem SetTitle(string value)
		{
			title = value;
			return this;
		}

		public IMenuItem SetTitle(int resId) => SetTitle(context.GetString(resId));
		public IMenuItem SetVisible(bool value)
		{
			visible = value;
			return this;
		}

		public override string ToString() => "MenuItem #" + (ResourceTable.GetName("id", ItemId) ?? ItemId.ToString()) + " \"" + title + "\"";
	}
}
