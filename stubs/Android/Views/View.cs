// Stand-in for Android.Views.View and ViewGroup of Mono.Android: a tree of views that keep their state
// (id, visibility, enabled, tag, focus, layout params) and fire their listeners; no measuring or drawing.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.StandIn;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
	using Animation = Android.Views.Animations.Animation;
	/// <summary>
	/// Keeps a view tree's state in memory (ids, visibility, focus, backgrounds and layout params)
	/// and calls click and focus listeners directly, while positions and sizes stay zero.
	/// </summary>
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8,
	}

	[Flags]
	public enum GravityFlags
	{
		NoGravity = 0,
		CenterHorizontal = 1,
		Left = 3,
		Right = 5,
		CenterVertical = 16,
		Top = 48,
		Bottom = 80,
		Center = 17,
		Start = 8388611,
		End = 8388613,
	}

	public enum TextAlignment
	{
		Inherit = 0,
		Gravity = 1,
		TextStart = 2,
		TextEnd = 3,
		Center = 4,
		ViewStart = 5,
		ViewEnd = 6,
	}

	public interface IViewParent : IJavaObject { }
	public class InflateException : Java.Lang.Exception
	{
		public InflateException(string message) : base(message) { }
		public InflateException(string message, System.Exception cause) : base(message, cause) { }
	}

	public class View : Java.Lang.Object
	{
		public class FocusChangeEventArgs(bool hasFocus) : EventArgs
		{
			public bool HasFocus { get; } = hasFocus;
			public bool Handled { get; set; }
		}

		readonly Context context;
		ViewStates visibility;
		bool enabled = true;
		bool focused;
		Dictionary<int, Java.Lang.Object> keyedTags;
		ViewPropertyAnimator animator;
		internal bool attributesApplied;
		public View(Context context)
		{
			this.context = context;
		}

		public View(Context context, IAttributeSet attrs) : this(context)
		{
			ApplyAttributeSet(attrs);
		}

		internal void ApplyAttributeSet(IAttributeSet attrs)
		{
			if (attrs is XmlAttributeSet set && !attributesApplied)
			{
				attributesApplied = true;
				OnApplyAttributes(set);
			}
		}

		/// <summary>Reads the android: attributes of a layout element that this view keeps as state.</summary>
		internal virtual void OnApplyAttributes(XmlAttributeSet a)
		{
			var id = a.Get("id");
			if (id != null)
				Id = ResourceTable.ResolveReference(id);
			switch (a.Get("visibility"))
			{
				case "invisible":
					visibility = ViewStates.Invisible;
					break;
				case "gone":
					visibility = ViewStates.Gone;
					break;
			}
			if (a.Get("enabled") == "false")
				enabled = false;
			if (a.Get("clickable") != null)
				Clickable = a.Get("clickable") == "true";
			if (a.Get("focusable") != null)
				Focusable = a.Get("focusable") == "true";
			var tag = a.Get("tag");
			if (tag != null)
				Tag = new Java.Lang.String(ResourceTable.ResolveText(tag));
			var background = a.Get("background");
			if (background != null && background.StartsWith("@", StringComparison.Ordinal))
			{
				var res = ResourceTable.ResolveReference(background);
				if (!ResourceTable.DrawableExists(res))
					throw new InflateException("Binary XML file: Error inflating " + GetType().Name + ": background " + background + " not found");
				BackgroundResource = res;
			}
			var onClick = a.Get("onClick");
			if (onClick != null)
				Click += (s, e) => Droid.InvokeOnClickMethod(this, onClick);
			LayoutParameters = a.LayoutParams();
			if (a.Get("alpha") != null)
				Alpha = ResourceTable.ParseDimension(a.Get("alpha"));
		}

		public Context Context => context;
		public virtual int Id { get; set; } = -1;
		public Java.Lang.Object Tag { get; set; }

		public virtual ViewStates Visibility
		{
			get => visibility;
			set => visibility = value;
		}

		public virtual bool Enabled
		{
			get => enabled;
			set => enabled = value;
		}

		public bool Clickable { get; set; }
		public bool Focusable { get; set; }
		public bool Selected { get; set; }
		public float Alpha { get; set; } = 1f;
		public float TranslationY { get; set; }
		/// <summary>
		/// Top and Height are always 0 here because nothing is laid out, whereas Android returns
		/// the values found by layout.
		/// </summary>
		public int Top => 0;
		public int Height => 0;
		public int MinimumHeight { get; private set; }

		public ViewGroup.LayoutParams LayoutParameters { get; set; }

		public IViewParent Parent => ParentGroup;
		internal ViewGroup ParentGroup { get; set; }

		public View RootView
		{
			get
			{
				var v = this;
				while (v.ParentGroup != null)
					v = v.ParentGroup;
				return v;
			}
		}

		/// <summary>Visible itself and in every ancestor.</summary>
		public bool IsShown
		{
			// A visible view with no parent counts as shown here, whereas Android returns false
			// for a view that is not attached to a window.
			get
			{
				for (var v = this; v != null; v = v.ParentGroup)
					if (v.Visibility != ViewStates.Visible)
						return false;
				return true;
			}
		}

		// ---- background ----------------------------------------------------------------------------------

		/// <summary>The drawable resource last set as background (0 when none or a colour).</summary>
		public int BackgroundResource { get; private set; }

		public Color? BackgroundColor { get; private set; }

		public Drawable Background { get; set; }

		/// <summary>
		/// Background is left unchanged here, whereas Android replaces it with a colour drawable.
		/// </summary>
		public void SetBackgroundColor(Color color)
		{
			BackgroundColor = color;
			BackgroundResource = 0;
		}

		public void SetBackgroundResource(int resid)
		{
			if (!ResourceTable.DrawableExists(resid))
				throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + resid.ToString("x"));
			BackgroundResource = resid;
			BackgroundColor = null;
		}

		public void SetMinimumHeight(int minHeight) => MinimumHeight = minHeight;

		// ---- finding --------------------------------------------------------------------------------------

		public View FindViewById(int id) => FindViewTraversal(id);
		public T FindViewById<T>(int id) where T : View => (T)FindViewTraversal(id);
		/// <summary>
		/// A view that never got an id keeps -1, so asking for -1 finds it here; Android's
		/// findViewById returns null for that id.
		/// </summary>
		internal virtual View FindViewTraversal(int id) => id == Id ? this : null;

		// ---- clicks ---------------------------------------------------------------------------------------

		event EventHandler click;
		public event EventHandler Click
		{
			add
			{
				click += value;
				Clickable = true;
			}
			remove => click -= value;
		}

		public event EventHandler<FocusChangeEventArgs> FocusChange;

		/// <summary>Calls the click listeners, as Android's performClick does; true when there was one.</summary>
		public virtual bool PerformClick()
		{
			var handled = false;
			if (click != null)
			{
				click(this, EventArgs.Empty);
				handled = true;
			}
			return handled;
		}

		// ---- focus ----------------------------------------------------------------------------------------

		public virtual bool HasFocus => focused;
		/// <summary>
		/// Always returns true and takes focus even when the view is not focusable or not visible;
		/// Android returns false in those cases.
		/// </summary>
		public bool RequestFocus()
		{
			if (focused)
				return true;
			var previous = Droid.FocusedView;
			Droid.FocusedView = this;
			if (previous != null && previous != this)
				previous.SetFocused(false);
			SetFocused(true);
			return true;
		}

		void SetFocused(bool value)
		{
			focused = value;
			FocusChange?.Invoke(this, new FocusChangeEventArgs(value));
		}

		/// <summary>
		/// Gives a new Binder on every call, whereas Android returns the same token of the attached
		/// window.
		/// </summary>
		public IBinder WindowToken => ParentGroup != null || this is ViewGroup ? new Binder() : null;

		// ---- posting --------------------------------------------------------------------------------------

		public bool Post(Action action)
		{
			UiThread.Post(action);
			return true;
		}

		public bool PostDelayed(Action action, long delayMillis)
		{
			UiThread.PostDelayed(action, delayMillis, this);
			return true;
		}

		// ---- animation ------------------------------------------------------------------------------------

		public Animation Animation { get; set; }

		public void StartAnimation(Animation animation)
		{
			Animation = animation;
			animation?.StartOn(this);
		}

		public ViewPropertyAnimator Animate() => animator ?? (animator = new ViewPropertyAnimator(this));
		protected virtual void OnFinishInflate() { }
		internal void FinishInflate() => OnFinishInflate();

		/// <summary>A one-line description for a driver's screen dump: class, id name, text.</summary>
		public override string ToString()
		{
			var name = Id > 0 ? ResourceTable.GetName("id", Id) : null;
			return GetType().Name + (name != null ? " #" + name : "");
		}
	}

	public class ViewGroup : View, IViewParent
	{
		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;
			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}

			public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }
			public int Width { get; set; }
			public int Height { get; set; }
		}

		readonly List<View> children = new List<View>();
		public ViewGroup(Context context) : base(context) { }
		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public int ChildCount => children.Count;
		public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
		public int IndexOfChild(View child) => children.IndexOf(child);
		public void AddView(View child) => AddView(child, -1, null);
		public void AddView(View child, int index) => AddView(child, index, null);
		public void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);
		public void AddView(View child, int width, int height) => AddView(child, -1, new LayoutParams(width, height));
		/// <summary>
		/// A child added without params keeps whatever it had, possibly null, whereas Android gives
		/// it the group's default layout params.
		/// </summary>
		public virtual void AddView(View child, int index, LayoutParams @params)
		{
			if (child == null)
				throw new ArgumentNullException(nameof(child));
			if (child.ParentGroup != null)
				throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			if (@params != null)
				child.LayoutParameters = @params;
			child.ParentGroup = this;
			// An index past the end appends here, whereas Android throws
			// IndexOutOfBoundsException.
			if (index < 0 || index > children.Count)
				children.Add(child);
			else
				children.Insert(index, child);
		}

		public virtual void RemoveView(View view)
		{
			if (view != null && children.Remove(view))
				view.ParentGroup = null;
		}

		public virtual void RemoveAllViews()
		{
			foreach (var c in children)
				c.ParentGroup = null;
			children.Clear();
		}

		/// <summary>The children, for a driver walking the tree.</summary>
		public IReadOnlyList<View> Children => children;
		internal override View FindViewTraversal(int id)
		{
			if (id == Id)
				return this;
			foreach (var c in children)
			{
				var v = c.FindViewTraversal(id);
				if (v != null)
					return v;
			}
			return null;
		}

		public override bool HasFocus
		{
			get
			{
				if (base.HasFocus)
					return true;
				foreach (var c in children)
					if (c.HasFocus)
						return true;
				return false;
			}
		}
	}

	public class ViewPropertyAnimator : Java.Lang.Object
	{
		readonly View view;
		float? alpha;
		float? translationY;
		long duration = 300;
		internal ViewPropertyAnimator(View view)
		{
			this.view = view;
		}

		public ViewPropertyAnimator Alpha(float value)
		{
			alpha = value;
			return this;
		}

		public ViewPropertyAnimator TranslationY(float value)
		{
			translationY = value;
			return this;
		}

		public ViewPropertyAnimator SetDuration(long value)
		{
			duration = value;
			return this;
		}

		/// <summary>Sets the end values at once (there is no drawing to animate).</summary>
		public void Start()
		{
			if (alpha.HasValue)
				view.Alpha = alpha.Value;
			if (translationY.HasValue)
				view.TranslationY = translationY.Value;
			alpha = translationY = null;
		}

		public void Cancel()
		{
			alpha = translationY = null;
		}
	}

	public sealed class ViewConfiguration : Java.Lang.Object
	{
		public static ViewConfiguration Get(Context context) => new ViewConfiguration();
		/// <summary>
		/// Always false here; Android reports whether the device has a menu key.
		/// </summary>
		public bool HasPermanentMenuKey => false;
	}
}

namespace Java.Lang
{
	public class IllegalStateException(string message) : Exception(message);
	public class IllegalArgumentException(string message) : Exception(message);
}
