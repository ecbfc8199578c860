// Stand-in for the rest of the Xamarin Android support libraries (v4, v7 appcompat/recyclerview, design) that the
// app uses: AppCompatActivity and its ActionBar, the v7 AlertDialog, ActionBarDrawerToggle, Toolbar, RecyclerView
// (asks its adapter for view holders in a layout pass), ViewPager and PagerAdapter, DrawerLayout, SwipeRefreshLayout,
// NestedScrollView, LocalBroadcastManager, ContextCompat, FileProvider, and the design widgets (CoordinatorLayout,
// FloatingActionButton, Snackbar, TabLayout, TextInputLayout).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.StandIn;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V7.App
{
	public class AppCompatActivity() : FragmentActivity
	{


		public Android.Support.V7.Widget.Toolbar SupportToolbar { get; private set; }

		public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar)
		{
			SupportToolbar = toolbar;
			if (toolbar != null && Title != null && toolbar.Title == null)
				toolbar.Title = Title;
		}

		public void SetSupportProgressBarVisibility(bool visible) { }
		public void SetSupportProgressBarIndeterminate(bool indeterminate) { }
		public void SetSupportProgressBarIndeterminateVisibility(bool visible) { }
	}

	/// <summary>The appcompat AlertDialog; here it is the framework AlertDialog with its own Builder.</summary>
	public class AlertDialog : Android.App.AlertDialog
	{
		protected internal AlertDialog(Context context) : base(context) { }
		public new class Builder : Android.App.AlertDialog.Builder
		{
			public Builder(Context context) : base(context) { }
			/// <summary>
			/// The theme resource is ignored in this stub, unlike the Android builder, which styles
			/// the dialog with the given theme.
			/// </summary>
			public Builder(Context context, int themeResId) : base(context) { }
			protected override Android.App.AlertDialog NewDialog(Context c) => new AlertDialog(c);
			public new AlertDialog Create() => (AlertDialog)base.Create();
			public new AlertDialog Show()
			{
				var d = Create();
				d.Show();
				return d;
			}

			public new Builder SetIcon(int iconId) => (Builder)base.SetIcon(iconId);
			public new Builder SetTitle(string value) => (Builder)base.SetTitle(value);
			public new Builder SetTitle(int resId) => (Builder)base.SetTitle(resId);
			public new Builder SetMessage(string value) => (Builder)base.SetMessage(value);
			public new Builder SetMessage(int resId) => (Builder)base.SetMessage(resId);
			public new Builder SetMessage(Java.Lang.ICharSequence value) => (Builder)base.SetMessage(value);
			public new Builder SetView(View value) => (Builder)base.SetView(value);
			public new Builder SetView(int layoutResId) => (Builder)base.SetView(layoutResId);
			public new Builder SetCancelable(bool value) => (Builder)base.SetCancelable(value);
			public new Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => (Builder)base.SetPositiveButton(text, handler);
			public new Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => (Builder)base.SetPositiveButton(textId, handler);
			public new Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => (Builder)base.SetNegativeButton(text, handler);
			public new Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => (Builder)base.SetNegativeButton(textId, handler);
			public new Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => (Builder)base.SetNeutralButton(text, handler);
			public new Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => (Builder)base.SetNeutralButton(textId, handler);
			public new Builder SetAdapter(IListAdapter listAdapter, EventHandler<DialogClickEventArgs> handler) => (Builder)base.SetAdapter(listAdapter, handler);
			public new Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) => (Builder)base.SetItems(items, handler);
			public new Builder SetSingleChoiceItems(string[] items, int checkedIndex, EventHandler<DialogClickEventArgs> handler) => (Builder)base.SetSingleChoiceItems(items, checkedIndex, handler);
		}
	}

	/// <summary>Ties a DrawerLayout to the home button: OnOptionsItemSelected(home) opens or closes the drawer.</summary>
	public class ActionBarDrawerToggle : Java.Lang.Object, DrawerLayout.IDrawerListener
	{
		readonly DrawerLayout drawer;
		/// <summary>
		/// The activity and the two content description resources are ignored in this stub, while
		/// the Android toggle uses the descriptions for accessibility of the drawer button.
		/// </summary>
		public ActionBarDrawerToggle(Android.App.Activity activity, DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes)
		{
			drawer = drawerLayout;
		}

		public ActionBarDrawerToggle(Android.App.Activity activity, DrawerLayout drawerLayout, Android.Support.V7.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
		{
			drawer = drawerLayout;
			if (toolbar != null)
				toolbar.NavigationClick += (s, e) => Toggle();
		}

		void Toggle()
		{
			if (drawer.IsDrawerOpen((int)GravityFlags.Start))
				drawer.CloseDrawer((int)GravityFlags.Start);
			else
				drawer.OpenDrawer((int)GravityFlags.Start);
		}

		public bool DrawerIndicatorEnabled { get; set; } = true;
		/// <summary>
		/// This stub does nothing here, unlike Android, where SyncState matches the drawer
		/// indicator to the drawer's open or closed state.
		/// </summary>
		public void SyncState() { }
		public bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item != null && item.ItemId == Android.Resource.Id.Home && DrawerIndicatorEnabled)
			{
				Toggle();
				return true;
			}
			return false;
		}

		/// <summary>
		/// These callbacks are empty in this stub, while the Android toggle uses them to animate
		/// its drawer indicator and update its state.
		/// </summary>
		public virtual void OnDrawerOpened(View drawerView) { }
		public virtual void OnDrawerClosed(View drawerView) { }
		public virtual void OnDrawerSlide(View drawerView, float slideOffset) { }
		public virtual void OnDrawerStateChanged(int newState) { }
	}
}

namespace Android.Support.V7.Widget
{
	public class Toolbar(Context context) : ViewGroup(context)
	{
		public class NavigationClickEventArgs : EventArgs { }
		public string Title { get; set; }

		public event EventHandler<NavigationClickEventArgs> NavigationClick;

		/// <summary>A tap on the navigation (home) button.</summary>
		public void PerformNavigationClick() => NavigationClick?.Invoke(this, new NavigationClickEventArgs());
	}

	public class RecyclerView(Context context) : ViewGroup(context)
	{
		public abstract class Adapter : Java.Lang.Object
		{
			internal readonly List<RecyclerView> views = new List<RecyclerView>();
			protected Adapter() { }
			public abstract int ItemCount { get; }
			public abstract void OnBindViewHolder(ViewHolder holder, int position);
			public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
			public virtual int GetItemViewType(int position) => 0;
			public virtual long GetItemId(int position) => -1;
			public bool HasStableIds { get; set; }

			public virtual void OnViewRecycled(Java.Lang.Object holder) { }

			/// <summary>Called before each layout pass (the expandable adapter rebuilds its flat list there).</summary>
			internal virtual void BeforeLayout() { }

			void Changed()
			{
				foreach (var v in views)
					v.RequestLayoutPass();
			}

			public void NotifyDataSetChanged() => Changed();
		}

		public abstract class ViewHolder : Java.Lang.Object
		{
			protected ViewHolder(View itemView)
			{
				ItemView = itemView ?? throw new ArgumentNullException(nameof(itemView));
			}

			public View ItemView { get; }
			public int AdapterPosition { get; internal set; } = -1;
			[Obsolete]
			public int Position => AdapterPosition;
			public int ItemViewType { get; internal set; }
			public long ItemId { get; internal set; } = -1;
		}

		public abstract class LayoutManager : Java.Lang.Object { }

		Adapter adapter;
		LayoutManager layoutManager;
		readonly List<ViewHolder> holders = new List<ViewHolder>();
		bool layoutPending;

		public void SetAdapter(Adapter value)
		{
			adapter?.views.Remove(this);
			RemoveAllViews();
			holders.Clear();
			adapter = value;
			adapter?.views.Add(this);
			RequestLayoutPass();
		}

		public LayoutManager GetLayoutManager() => layoutManager;
		public void SetLayoutManager(LayoutManager value)
		{
			layoutManager = value;
			RequestLayoutPass();
		}

		/// <summary>
		/// This stub does not scroll at all, unlike Android's RecyclerView, which scrolls smoothly
		/// to the given position.
		/// </summary>
		public void SmoothScrollToPosition(int position) { }
		internal void RequestLayoutPass()
		{
			if (layoutPending)
				return;
			layoutPending = true;
			UiThread.Post(() =>
			{
				layoutPending = false;
				LayoutNow();
			});
		}

		/// <summary>Asks the adapter for every item now (what the posted layout pass does); a LayoutManager is needed, as on Android.</summary>
		public void LayoutNow()
		{
			layoutPending = false;
			var old = holders.ToList();
			RemoveAllViews();
			holders.Clear();
			if (adapter == null || layoutManager == null)
				return;
			adapter.BeforeLayout();
			var count = adapter.ItemCount;
			for (var i = 0; i < count; i++)
			{
				var type = adapter.GetItemViewType(i);
				// Every item gets a bound holder and an added view in this stub, while Android's
				// RecyclerView binds and attaches only the items its layout manager shows.
				var holder = old.FirstOrDefault(h => h.ItemViewType == type && h.AdapterPosition == i) ?? old.FirstOrDefault(h => h.ItemViewType == type);
				if (holder != null)
					old.Remove(holder);
				else
				{
					holder = adapter.OnCreateViewHolder(this, type);
					holder.ItemViewType = type;
				}
				holder.AdapterPosition = i;
				holder.ItemId = adapter.GetItemId(i);
				adapter.OnBindViewHolder(holder, i);
				if (holder.ItemView.ParentGroup != null)
					holder.ItemView.ParentGroup.RemoveView(holder.ItemView);
				holders.Add(holder);
				AddView(holder.ItemView);
			}
			foreach (var h in old)
			{
				h.AdapterPosition = -1;
				adapter.OnViewRecycled(h);
			}
		}
	}

	public class LinearLayoutManager : RecyclerView.LayoutManager
	{
		public const int Horizontal = 0;
		public const int Vertical = 1;
		public LinearLayoutManager(Context context) { }
		/// <summary>
		/// The reverseLayout flag is ignored in this stub, unlike Android, where it lays items out
		/// from the end.
		/// </summary>
		public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
		{
			Orientation = orientation;
		}

		public int Orientation { get; set; } = Vertical;
	}
}

namespace Android.Support.V4.View
{
	public abstract class PagerAdapter : Java.Lang.Object
	{
		public const int PositionUnchanged = -1;
		internal ViewPager pager;
		public abstract int Count { get; }

		public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object);
		public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new Java.Lang.IllegalStateException("Required method instantiateItem was not overridden");
		public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) => throw new Java.Lang.IllegalStateException("Required method destroyItem was not overridden");
		public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
		public string GetPageTitle(int position) => GetPageTitleFormatted(position)?.ToString();
		public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;
		public void NotifyDataSetChanged() => pager?.Refresh();
	}

	/// <summary>Shows one page, the current one (the adapter instantiates it; the old page is destroyed on a change).</summary>
	public class ViewPager(Context context) : ViewGroup(context)
	{
		public class PageSelectedEventArgs : EventArgs
		{
			public PageSelectedEventArgs(int position)
			{
				Position = position;
			}

			public int Position { get; }
		}

		PagerAdapter adapter;
		int current;
		Java.Lang.Object currentObject;
		int currentObjectPosition = -1;
		public event EventHandler<PageSelectedEventArgs> PageSelected;
		internal event Action AdapterChanged;
		public PagerAdapter Adapter
		{
			get => adapter;
			set
			{
				if (adapter != null)
				{
					DestroyCurrent();
					adapter.pager = null;
				}
				adapter = value;
				current = 0;
				if (adapter != null)
				{
					adapter.pager = this;
					UiThread.Post(Refresh);
				}
				AdapterChanged?.Invoke();
			}
		}

		public int CurrentItem
		{
			get => current;
			set => SetCurrentItem(value, true);
		}

		/// <summary>
		/// The smoothScroll flag is ignored in this stub, which switches pages at once.
		/// </summary>
		public void SetCurrentItem(int item, bool smoothScroll)
		{
			if (adapter == null || adapter.Count == 0)
				return;
			item = Math.Max(0, Math.Min(item, adapter.Count - 1));
			var changed = item != current;
			current = item;
			Refresh();
			if (changed)
				PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
		}

		void DestroyCurrent()
		{
			if (currentObject != null)
			{
				adapter.DestroyItem(this, currentObjectPosition, currentObject);
				currentObject = null;
				currentObjectPosition = -1;
			}
		}

		internal void Refresh()
		{
			if (adapter == null)
				return;
			if (currentObject != null && currentObjectPosition == current && adapter.GetItemPosition(currentObject) == PagerAdapter.PositionUnchanged)
				return;
			DestroyCurrent();
			if (adapter.Count == 0)
				return;
			current = Math.Min(current, adapter.Count - 1);
			// Only the current page is instantiated in this stub, unlike Android's ViewPager,
			// which also keeps the neighbouring offscreen pages instantiated.
			currentObject = adapter.InstantiateItem(this, current);
			currentObjectPosition = current;
		}
	}
}

namespace Android.Support.V4.View.Animation
{
	public abstract class LookupTableInterpolator : Java.Lang.Object, Android.Views.Animations.IInterpolator
	{
		/// <summary>
		/// This stub returns the input unchanged, unlike Android, where the interpolator maps it
		/// through a lookup table to an eased curve.
		/// </summary>
		public float GetInterpolation(float input) => input;
	}

	public class FastOutSlowInInterpolator : LookupTableInterpolator { }
}

namespace Android.Support.V4.Widget
{
	/// <summary>Its drawer is the child with layout_gravity start/left/end/right; open/close call the drawer listener.</summary>
	public class DrawerLayout(Context context) : ViewGroup(context)
	{
		public interface IDrawerListener : IJavaObject
		{
			void OnDrawerClosed(Android.Views.View drawerView);
			void OnDrawerOpened(Android.Views.View drawerView);
			void OnDrawerSlide(Android.Views.View drawerView, float slideOffset);
			void OnDrawerStateChanged(int newState);
		}

		readonly List<IDrawerListener> listeners = new List<IDrawerListener>();
		readonly HashSet<Android.Views.View> open = new HashSet<Android.Views.View>();
		public void SetDrawerListener(IDrawerListener listener)
		{
			listeners.Clear();
			if (listener != null)
				listeners.Add(listener);
		}

		public void SetDrawerShadow(int resId, int gravity) { }

		/// <summary>
		/// The gravity argument is ignored in this stub, and the layout parameters are read as
		/// LinearLayout parameters, unlike Android, where the drawer is the child whose
		/// DrawerLayout gravity matches the argument.
		/// </summary>
		Android.Views.View DrawerFor(int gravity)
		{
			Android.Views.View fallback = null;
			foreach (var c in Children)
			{
				var g = (c.LayoutParameters as LinearLayout.LayoutParams)?.Gravity ?? 0;
				if (g != 0)
					return c;
				fallback = c;
			}
			return ChildCount > 1 ? fallback : null;
		}

		public bool IsDrawerOpen(int gravity)
		{
			var d = DrawerFor(gravity);
			return d != null && open.Contains(d);
		}

		public bool IsDrawerOpen(Android.Views.View drawer) => open.Contains(drawer);
		public void OpenDrawer(int gravity) => OpenDrawer(DrawerFor(gravity));
		public void OpenDrawer(Android.Views.View drawer)
		{
			if (drawer == null || !open.Add(drawer))
				return;
			foreach (var l in listeners.ToList())
			{
				l.OnDrawerSlide(drawer, 1f);
				l.OnDrawerOpened(drawer);
			}
		}

		public void CloseDrawer(int gravity) => CloseDrawer(DrawerFor(gravity));
		public void CloseDrawer(Android.Views.View drawer)
		{
			if (drawer == null || !open.Remove(drawer))
				return;
			foreach (var l in listeners.ToList())
			{
				l.OnDrawerSlide(drawer, 0f);
				l.OnDrawerClosed(drawer);
			}
		}
	}

	public class NestedScrollView(Context context) : FrameLayout(context)
	{
		/// <summary>
		/// This stub returns false without scrolling, unlike Android's NestedScrollView, which
		/// scrolls so that the rectangle becomes visible.
		/// </summary>
		public bool RequestChildRectangleOnScreen(Android.Views.View child, Android.Graphics.Rect rectangle, bool immediate) => false;
	}

	public class SwipeRefreshLayout(Context context) : ViewGroup(context)
	{
		public bool Refreshing { get; set; }

		public event EventHandler Refresh;
		public void SetColorSchemeResources(params int[] colorResIds) { }

		/// <summary>The user's pull-to-refresh: shows the spinner and raises Refresh (when enabled).</summary>
		public bool PerformRefresh()
		{
			if (!Enabled)
				return false;
			Refreshing = true;
			Refresh?.Invoke(this, EventArgs.Empty);
			return true;
		}
	}
}

namespace Android.Support.V4.Content
{
	public static class ContextCompat
	{
		/// <summary>
		/// This stub always reports the permission as granted, unlike Android, which checks whether
		/// the app actually holds it.
		/// </summary>
		public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission) => Android.Content.PM.Permission.Granted;
		public static int GetColor(Context context, int id) => Android.Content.Res.Resources.ColorValue(id);
		public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);
	}

	public static class FileProvider
	{
		/// <summary>
		/// The URI is built here only from the authority and the file name, unlike Android's
		/// FileProvider, which maps the file's path through the provider's configured paths.
		/// </summary>
		public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) => Android.Net.Uri.Parse("content://" + authority + "/" + Uri.EscapeDataString(file.Name));
	}

	/// <summary>In-process broadcasts: SendBroadcast delivers to the registered receivers on the UI queue.</summary>
	public class LocalBroadcastManager : Java.Lang.Object
	{
		static LocalBroadcastManager instance;
		readonly List<(BroadcastReceiver receiver, IntentFilter filter)> receivers = new List<(BroadcastReceiver, IntentFilter)>();

		LocalBroadcastManager() { }
		internal static void Reset() => instance = null;

		public static LocalBroadcastManager GetInstance(Context context)
		{
			if (instance == null)
				instance = new LocalBroadcastManager();
			return instance;
		}

		public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
		{
			lock (receivers)
				receivers.Add((receiver, filter));
		}

		public void UnregisterReceiver(BroadcastReceiver receiver)
		{
			lock (receivers)
				receivers.RemoveAll(r => r.receiver == receiver);
		}

		List<BroadcastReceiver> Matching(Intent intent)
		{
			lock (receivers)
				return receivers.Where(r => r.filter.Matches(intent)).Select(r => r.receiver).ToList();
		}

		public bool SendBroadcast(Intent intent)
		{
			var copy = new Intent(intent);
			var matched = Matching(copy);
			if (matched.Count == 0)
				return false;
			UiThread.Post(() =>
			{
				foreach (var r in matched)
				{
					bool still;
					lock (receivers)
						still = receivers.Any(x => x.receiver == r);
					if (still)
						r.OnReceive(Droid.Application ?? Android.App.Application.Context, copy);
				}
			});
			return true;
		}
	}
}

namespace Android.Support.Design.Widget
{
	public class CoordinatorLayout(Context context) : ViewGroup(context)
	{
		public abstract class Behavior : Java.Lang.Object
		{
			protected Behavior() { }
			protected Behavior(Context context, IAttributeSet attrs) { }
			public virtual bool OnStartNestedScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object child, Android.Views.View directTargetChild, Android.Views.View target, int nestedScrollAxes) => false;
			public virtual void OnNestedScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object child, Android.Views.View target, int dxConsumed, int dyConsumed, int dxUnconsumed, int dyUnconsumed) { }
		}
	}

	public class FloatingActionButton(Context context) : ImageButton(context);

	/// <summary>Shown snackbars are recorded with the toasts (Droid.Toasts); the last one's action can be performed.</summary>
	public class Snackbar : Java.Lang.Object
	{
		public const int LengthShort = -1;
		public const int LengthLong = 0;
		readonly string text;
		Action<Android.Views.View> action;
		readonly Android.Views.View view;

		Snackbar(Android.Views.View view, string text)
		{
			this.view = view;
			this.text = text;
		}

		public static Snackbar Current { get; private set; }

		public string Text => text;
		public string ActionText { get; private set; }

		/// <summary>
		/// The duration is ignored in this stub.
		/// </summary>
		public static Snackbar Make(Android.Views.View view, string text, int duration) => new Snackbar(view, text);
		public static Snackbar Make(Android.Views.View view, int resId, int duration) => new Snackbar(view, view.Context.GetString(resId));
		public Snackbar SetAction(string text, Action<Android.Views.View> listener)
		{
			ActionText = text;
			action = listener;
			return this;
		}

		/// <summary>
		/// Nothing is drawn on screen in this stub; the text, with any action text, is passed to
		/// Droid.ShowToast instead.
		/// </summary>
		public void Show()
		{
			Current = this;
			Droid.ShowToast(text + (ActionText != null ? " [" + ActionText + "]" : ""));
		}

		public Snackbar SetAction(int resId, Action<Android.Views.View> listener) => SetAction(view.Context.GetString(resId), listener);
		public void Dismiss()
		{
			if (Current == this)
				Current = null;
		}

		/// <summary>A tap on the snackbar's action.</summary>
		public void PerformAction()
		{
			action?.Invoke(view);
			Dismiss();
		}
	}

	public class TabLayout(Context context) : HorizontalScrollView(context)
	{
		public sealed class Tab : Java.Lang.Object
		{
			readonly TabLayout owner;
			internal Tab(TabLayout owner, int position, string text)
			{
				this.owner = owner;
				Position = position;
				Text = text;
			}

			public int Position { get; }
			public string Text { get; }
			public bool IsSelected => owner.SelectedTabPosition == Position;
			public void Select() => owner.SelectTab(this);
		}

		readonly List<Tab> tabs = new List<Tab>();
		ViewPager pager;
		LinearLayout strip;

		public int SelectedTabPosition { get; private set; } = -1;
		public Tab GetTabAt(int index) => index >= 0 && index < tabs.Count ? tabs[index] : null;
		public void SetSelectedTabIndicatorColor(int color) { }
		public void SetupWithViewPager(ViewPager viewPager)
		{
			pager = viewPager;
			if (pager != null)
			{
				pager.PageSelected += (s, e) => SelectedTabPosition = e.Position;
				pager.AdapterChanged += Rebuild;
			}
			Rebuild();
		}

		void Rebuild()
		{
			tabs.Clear();
			if (strip != null)
				RemoveView(strip);
			strip = new LinearLayout(Context);
			AddView(strip);
			var a = pager?.Adapter;
			for (var i = 0; a != null && i < a.Count; i++)
			{
				var tab = new Tab(this, i, a.GetPageTitle(i));
				tabs.Add(tab);
				var tv = new TextView(Context) { Text = tab.Text };
				tv.Click += (s, e) => tab.Select();
				strip.AddView(tv);
			}
			SelectedTabPosition = tabs.Count > 0 ? pager.CurrentItem : -1;
		}

		internal void SelectTab(Tab tab)
		{
			SelectedTabPosition = tab.Position;
			if (pager != null)
				pager.CurrentItem = tab.Position;
		}
	}

	public class TextInputLayout(Context context) : LinearLayout(context)
	{
		public string Error { get; set; }
		public bool ErrorEnabled { get; set; }
		public string Hint { get; set; }

		public EditText EditText => Droid.Walk(this).OfType<EditText>().FirstOrDefault();

		/// <summary>The shown error is printed with the view, as the user sees it under the field.</summary>
		public override string ToString() => base.ToString() + (ErrorEnabled && !string.IsNullOrEmpty(Error) ? " error \"" + Error + "\"" : "");
	}
}
