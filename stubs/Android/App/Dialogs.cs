// Stand-in for Android.App's dialogs of Mono.Android: Dialog, AlertDialog(+Builder) and ProgressDialog.
// A shown dialog is listed by the stand-in (Droid.Dialogs) with a view tree of its own: title, message, custom
// view or list, and Buttons (ids android:id/button1..3) that a driver taps with PerformClick.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		readonly Context context;
		LinearLayout root;
		View contentView;
		bool created;
		IDialogInterfaceOnDismissListener dismissListener;
		IDialogInterfaceOnCancelListener cancelListener;

		public Dialog(Context context)
		{
			this.context = context;
		}

		/// <summary>
		/// The theme is ignored in this stub; Android styles the dialog with the given theme
		/// resource.
		/// </summary>
		public Dialog(Context context, int themeResId) : this(context) { }
		public Context Context => context;
		public bool IsShowing { get; private set; }
		public bool IsCancelable { get; private set; } = true;
		public string Title { get; private set; }

		public event EventHandler DismissEvent;
		public event EventHandler CancelEvent;
		public event EventHandler ShowEvent;

		/// <summary>The dialog's view tree (what a driver prints and taps).</summary>
		public ViewGroup ContentRoot
		{
			get
			{
				EnsureCreated();
				return root;
			}
		}

		void EnsureCreated()
		{
			if (created)
				return;
			created = true;
			root = new LinearLayout(context);
			OnCreate(null);
			BuildContent(root);
			if (contentView != null && contentView.ParentGroup == null)
				root.AddView(contentView);
		}

		internal virtual void BuildContent(ViewGroup root) { }
		protected virtual void OnCreate(Bundle savedInstanceState) { }
		/// <summary>
		/// Wraps the content in a new Window object on each access, unlike Android, where a dialog
		/// keeps one window for its whole life.
		/// </summary>
		public Window Window => new Window(ContentRoot);
		public void SetContentView(View view)
		{
			contentView = view;
			if (created)
			{
				root.RemoveAllViews();
				BuildContent(root);
				root.AddView(view);
			}
		}

		public void SetContentView(int layoutResID) => SetContentView(LayoutInflater.From(context).Inflate(layoutResID, null));
		public View FindViewById(int id) => ContentRoot.FindViewById(id);
		public T FindViewById<T>(int id) where T : View => ContentRoot.FindViewById<T>(id);
		public virtual void SetTitle(string title) => Title = title;
		public virtual void SetTitle(int titleId) => SetTitle(context.GetString(titleId));
		public void SetCancelable(bool flag) => IsCancelable = flag;
		public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => dismissListener = listener;
		public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => cancelListener = listener;
		public virtual void Show()
		{
			if (IsShowing)
				return;
			EnsureCreated();
			IsShowing = true;
			Droid.DialogVisibility(this, true);
			ShowEvent?.Invoke(this, EventArgs.Empty);
		}

		public void Hide()
		{
			IsShowing = false;
			Droid.DialogVisibility(this, false);
		}

		public virtual void Dismiss()
		{
			if (!IsShowing && !created)
				return;
			var wasShowing = IsShowing;
			IsShowing = false;
			Droid.DialogVisibility(this, false);
			if (wasShowing)
			{
				dismissListener?.OnDismiss(this);
				DismissEvent?.Invoke(this, EventArgs.Empty);
			}
		}

		public void Cancel()
		{
			cancelListener?.OnCancel(this);
			CancelEvent?.Invoke(this, EventArgs.Empty);
			Dismiss();
		}

		public override string ToString() => GetType().Name + (Title != null ? " \"" + Title + "\"" : "");
	}

	public class AlertDialog : Dialog
	{
		internal sealed class ButtonSpec
		{
			public string Text;
			public EventHandler<DialogClickEventArgs> Handler;
			public IDialogInterfaceOnClickListener Listener;
		}

		internal readonly Dictionary<int, ButtonSpec> buttons = new Dictionary<int, ButtonSpec>();
		readonly Dictionary<int, Button> buttonViews = new Dictionary<int, Button>();
		internal string message;
		internal int icon;
		internal View customView;
		internal IListAdapter listAdapter;
		internal EventHandler<DialogClickEventArgs> listHandler;
		internal int checkedItem = -1;
		internal bool singleChoice;
		TextView messageView;

		protected internal AlertDialog(Context context) : base(context) { }
		public string Message => message;
		public void SetMessage(string text)
		{
			message = text;
			if (messageView != null)
				messageView.Text = text;
		}

		public void SetView(View view) => customView = view;
		/// <summary>
		/// The icon is only stored and never drawn in the view tree, whereas Android shows it
		/// beside the title.
		/// </summary>
		public void SetIcon(int iconId) => icon = iconId;
		public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => buttons[whichButton] = new ButtonSpec { Text = text, Handler = handler };
		public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton((int)DialogButtonType.Positive, text, handler);

		/// <summary>The button of a dialog that is showing (DialogButtonType: -1 positive, -2 negative, -3 neutral).</summary>
		public Button GetButton(int whichButton)
		{
			// Builds the view tree on demand, so buttons are returned even before Show; in
			// Android, GetButton gives null until the dialog has been shown.
			EnsureShownContent();
			return buttonViews.TryGetValue(whichButton, out var b) ? b : null;
		}

		void EnsureShownContent()
		{
			var _ = ContentRoot;
		}

		internal override void BuildContent(ViewGroup root)
		{
			if (Title != null)
				root.AddView(new TextView(Context) { Id = Android.Resource.Id.Title, Text = Title });
			if (message != null)
			{
				messageView = new TextView(Context) { Id = Android.Resource.Id.Message, Text = message };
				root.AddView(messageView);
			}
			if (customView != null && customView.ParentGroup == null)
				root.AddView(customView);
			if (listAdapter != null)
			{
				var list = new ListView(Context) { Id = Android.Resource.Id.List };
				list.Adapter = listAdapter;
				if (checkedItem >= 0)
					list.SetItemChecked(checkedItem, true);
				list.ItemClick += (s, e) =>
				{
					listHandler?.Invoke(this, new DialogClickEventArgs(e.Position));
					if (!singleChoice)
						Dismiss();
				};
				root.AddView(list);
			}
			buttonViews.Clear();
			foreach (var which in new[] { (int)DialogButtonType.Positive, (int)DialogButtonType.Negative, (int)DialogButtonType.Neutral })
			{
				if (!buttons.TryGetValue(which, out var spec))
					continue;
				var id = which == -1 ? Android.Resource.Id.Button1 : which == -2 ? Android.Resource.Id.Button2 : Android.Resource.Id.Button3;
				var b = new Button(Context) { Id = id, Text = spec.Text };
				var w = which;
				b.Click += (s, e) =>
				{
					spec.Handler?.Invoke(this, new DialogClickEventArgs(w));
					spec.Listener?.OnClick(this, w);
					Dismiss();
				};
				buttonViews[which] = b;
				root.AddView(b);
			}
		}

		public class Builder : Java.Lang.Object
		{
			readonly Context context;
			string title;
			string message;
			int icon;
			View view;
			bool cancelable = true;
			IListAdapter adapter;
			EventHandler<DialogClickEventArgs> listHandler;
			int checkedItem = -1;
			bool singleChoice;
			EventHandler dismissHandler;
			readonly Dictionary<int, ButtonSpec> buttons = new Dictionary<int, ButtonSpec>();
			public Builder(Context context)
			{
				this.context = context;
			}

			public Builder(Context context, int themeResId) : this(context) { }
			public Context Context => context;
			public Builder SetTitle(string value)
			{
				title = value;
				return this;
			}

			public Builder SetTitle(int resId) => SetTitle(context.GetString(resId));
			public Builder SetMessage(string value)
			{
				message = value;
				return this;
			}

			public Builder SetMessage(int resId) => SetMessage(context.GetString(resId));
			public Builder SetMessage(Java.Lang.ICharSequence value) => SetMessage(value?.ToString());
			/// <summary>
			/// The icon is passed on to the dialog, where it is only stored and never drawn, unlike
			/// Android's title icon.
			/// </summary>
			public Builder SetIcon(int iconId)
			{
				icon = iconId;
				return this;
			}

			public Builder SetView(View value)
			{
				view = value;
				return this;
			}

			public Builder SetView(int layoutResId) => SetView(LayoutInflater.From(context).Inflate(layoutResId, null));
			public Builder SetCancelable(bool value)
			{
				cancelable = value;
				return this;
			}

			Builder Button(int which, string text, EventHandler<DialogClickEventArgs> handler, IDialogInterfaceOnClickListener listener)
			{
				buttons[which] = new ButtonSpec { Text = text, Handler = handler, Listener = listener };
				return this;
			}

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(-1, text, handler, null);
			public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(-1, context.GetString(textId), handler, null);
			public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) => Button(-1, text, null, listener);
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(-2, text, handler, null);
			public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(-2, context.GetString(textId), handler, null);
			public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) => Button(-2, text, null, listener);
			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(-3, text, handler, null);
			public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(-3, context.GetString(textId), handler, null);
			public Builder SetAdapter(IListAdapter listAdapter, EventHandler<DialogClickEventArgs> handler)
			{
				adapter = listAdapter;
				listHandler = handler;
				return this;
			}

			public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
			{
				adapter = new ArrayAdapter<string>(context, Android.Resource.Layout.SimpleListItem1, items);
				listHandler = handler;
				return this;
			}

			public Builder SetSingleChoiceItems(string[] items, int checkedIndex, EventHandler<DialogClickEventArgs> handler)
			{
				adapter = new ArrayAdapter<string>(context, Android.Resource.Layout.SimpleListItemSingleChoice, items);
				listHandler = handler;
				checkedItem = checkedIndex;
				singleChoice = true;
				return this;
			}

			public Builder SetOnDismissListener(EventHandler handler)
			{
				dismissHandler = handler;
				return this;
			}

			public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener)
			{
				dismissHandler = (s, e) => listener.OnDismiss(s as IDialogInterface);
				return this;
			}

			protected virtual AlertDialog NewDialog(Context c) => new AlertDialog(c);
			public AlertDialog Create()
			{
				var d = NewDialog(context);
				Fill(d);
				return d;
			}

			internal void Fill(AlertDialog d)
			{
				if (title != null)
					d.SetTitle(title);
				d.message = message;
				d.icon = icon;
				d.customView = view;
				d.SetCancelable(cancelable);
				d.listAdapter = adapter;
				d.listHandler = listHandler;
				d.checkedItem = checkedItem;
				d.singleChoice = singleChoice;
				foreach (var kv in buttons)
					d.buttons[kv.Key] = kv.Value;
				if (dismissHandler != null)
					d.DismissEvent += dismissHandler;
			}

			public AlertDialog Show()
			{
				var d = Create();
				d.Show();
				return d;
			}
		}
	}

	public enum ProgressDialogStyle
	{
		Spinner = 0,
		Horizontal = 1,
	}

	public class ProgressDialog : AlertDialog
	{
		public ProgressDialog(Context context) : base(context) { }
		/// <summary>
		/// The theme is ignored in this stub, unlike Android, which applies it.
		/// </summary>
		public ProgressDialog(Context context, int theme) : base(context) { }
		/// <summary>
		/// Max, Progress and Indeterminate are plain values in this stub and no progress bar is
		/// added to the view tree; Android's ProgressDialog draws a spinner or a horizontal bar
		/// from them.
		/// </summary>
		public int Max { get; set; } = 100;
		public int Progress { get; set; }
		public bool Indeterminate { get; set; }
		public ProgressDialogStyle Style { get; private set; }

		public void SetProgressStyle(ProgressDialogStyle style) => Style = style;
		/// <summary>
		/// Empty body in this stub; in Android this sets the format of the current and maximum
		/// numbers shown under a horizontal bar.
		/// </summary>
		public void SetProgressNumberFormat(string format) { }
		public static ProgressDialog Show(Context context, string title, string message)
		{
			var d = new ProgressDialog(context);
			d.SetTitle(title);
			d.SetMessage(message);
			d.Show();
			return d;
		}

		public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
		{
			var d = Show(context, title, message);
			d.Indeterminate = indeterminate;
			return d;
		}
	}
}
