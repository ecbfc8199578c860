// Stand-in for Android.App.Activity and Application of Mono.Android (and the manifest attributes on them):
// the lifecycle is driven by the stand-in's Droid (StartActivity creates the class, then OnCreate/OnStart/
// OnResume; Finish and back return to the activity below); the content view is built by the layout inflater.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.StandIn;
using Android.Views;
using Android.Widget;

namespace Android.StandIn
{
	public enum ActivityState
	{
		Initialized,
		Created,
		Started,
		Resumed,
		Paused,
		Stopped,
		Destroyed,
	}
}

namespace Android.App
{
	public enum Result
	{
		Canceled = 0,
		FirstUser = 1,
		Ok = -1,
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
		public LaunchMode LaunchMode { get; set; }
		public Android.Views.SoftInput WindowSoftInputMode { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)]
	public sealed class ApplicationAttribute : Attribute
	{
		public string Label { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ServiceAttribute : Attribute
	{
		public bool Exported { get; set; }
		public bool Enabled { get; set; } = true;
		public string Label { get; set; }
	}

	public class Application : ContextWrapper
	{
		static Context current;
		public Application()
		{
			current = this;
		}

		/// <summary>
		/// Ignores both arguments and only records the object as the current application, unlike
		/// Mono.Android, where this constructor ties the managed object to the given Java instance.
		/// </summary>
		public Application(IntPtr javaReference, JniHandleOwnership transfer)
		{
			current = this;
		}

		/// <summary>The application object as a Context (Application.Context of Xamarin).</summary>
		public static Context Context => current ?? Droid.SystemContext;
		public override Context ApplicationContext => this;
		public virtual void OnCreate() { }
	}

	public class Activity() : ContextThemeWrapper
	{
		Intent intent;
		FrameLayout decor;
		FrameLayout content;
		Window window;
		string title;
		OptionsMenu optionsMenu;
		bool menuPending;
		internal bool finishing;


		// ---- system side -------------------------------------------------------------------------------------

		public ActivityState State { get; private set; }
		internal int RequestCode { get; private set; } = -1;
		internal Activity ResultTo { get; private set; }
		internal Result ResultCode { get; private set; } = Result.Canceled;
		internal Intent ResultData { get; private set; }

		/// <summary>The view tree of the window (content frame with the view set by SetContentView).</summary>
		public ViewGroup ContentRoot => EnsureDecor();
		/// <summary>The options menu as last built (OnCreateOptionsMenu + fragments'), or null.</summary>
		public OptionsMenu OptionsMenu => optionsMenu;
		internal void AttachActivity(Context app, Intent launchIntent, int requestCode, Activity resultTo)
		{
			Attach(app);
			intent = launchIntent;
			RequestCode = requestCode;
			ResultTo = resultTo;
			var attr = GetType().GetCustomAttribute<ActivityAttribute>();
			if (attr?.Label != null)
			{
				try
				{
					title = ResourceTable.ResolveText(attr.Label);
				}
				catch (Android.Content.Res.Resources.NotFoundException)
				{
					title = attr.Label;
				}
			}
			if (attr != null && attr.WindowSoftInputMode != 0)
				Window.SetSoftInputMode(attr.WindowSoftInputMode);
		}

		FrameLayout EnsureDecor()
		{
			if (decor == null)
			{
				decor = new FrameLayout(this);
				content = new FrameLayout(this) { Id = Android.Resource.Id.Content };
				decor.AddView(content);
			}
			return content;
		}

		internal void PerformCreate(Bundle saved)
		{
			State = ActivityState.Created;
			OnCreate(saved);
			OnHostCreated();
		}

		internal void PerformStart()
		{
			OnHostStarting();
			OnStart();
			State = ActivityState.Started;
			Droid.ActivityStarted();
		}

		internal void PerformPostCreate(Bundle saved) => OnPostCreate(saved);
		internal void PerformRestart() => OnRestart();
		internal void PerformResume()
		{
			OnResume();
			State = ActivityState.Resumed;
			OnHostResumed();
			OnPostResume();
			InvalidateOptionsMenu();
		}

		internal void PerformPause()
		{
			OnHostPausing();
			OnPause();
			State = ActivityState.Paused;
		}

		internal void PerformSaveInstanceState()
		{
			// The Bundle given to OnSaveInstanceState is dropped after the call and never handed
			// to a later OnCreate, unlike Android, which keeps the saved state to restore a
			// recreated activity.
			if (!finishing)
				OnSaveInstanceState(new Bundle());
		}

		internal void PerformStop()
		{
			OnHostStopping();
			OnStop();
			State = ActivityState.Stopped;
			Droid.ActivityStopped();
		}

		internal void PerformDestroy()
		{
			OnHostDestroying();
			OnDestroy();
			State = ActivityState.Destroyed;
		}

		internal void PerformNewIntent(Intent newIntent) => OnNewIntent(newIntent);
		internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
		internal virtual void OnHostCreated() { }
		internal virtual void OnHostStarting() { }
		internal virtual void OnHostResumed() { }
		internal virtual void OnHostPausing() { }
		internal virtual void OnHostStopping() { }
		internal virtual void OnHostDestroying() { }

		// ---- lifecycle callbacks -----------------------------------------------------------------------------

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnRestart() { }
		protected virtual void OnPostCreate(Bundle savedInstanceState) { }
		protected virtual void OnResume() { }
		protected virtual void OnPostResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnSaveInstanceState(Bundle outState) { }
		protected virtual void OnNewIntent(Intent intent) { }
		protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }
		public virtual void OnBackPressed()
		{
			Finish();
		}

		public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
		public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
		public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

		// ---- state and navigation ----------------------------------------------------------------------------

		public Intent Intent
		{
			get => intent;
			set => intent = value;
		}

		public bool IsFinishing => finishing;
		public bool IsDestroyed => State == ActivityState.Destroyed;
		public Application Application => Droid.Application;
		public virtual void Finish()
		{
			if (finishing)
				return;
			finishing = true;
			Droid.Finish(this);
		}

		public void SetResult(Result resultCode)
		{
			ResultCode = resultCode;
			ResultData = null;
		}

		public void SetResult(Result resultCode, Intent data)
		{
			ResultCode = resultCode;
			ResultData = data;
		}

		public override void StartActivity(Intent intent) => Droid.StartActivity(this, intent, -1, null);
		public virtual void StartActivityForResult(Intent intent, int requestCode) => Droid.StartActivity(this, intent, requestCode, this);
		public void StartActivityForResult(Type activityType, int requestCode) => StartActivityForResult(new Intent(this, activityType), requestCode);
		/// <summary>
		/// Empty in this stub; in Android this sets the enter and exit animations of the activity
		/// switch just started or finished.
		/// </summary>
		public void OverridePendingTransition(int enterAnim, int exitAnim) { }

		/// <summary>Runs the action now on the UI thread, or posts it there from another thread.</summary>
		public void RunOnUiThread(Action action)
		{
			if (UiThread.IsUiThread)
				action();
			else
				UiThread.Post(action);
		}

		public void RequestPermissions(string[] permissions, int requestCode)
		{
			// Grants every permission at once, without asking, and reports that on the UI queue;
			// Android shows the user a prompt and reports each choice, which may be a denial.
			UiThread.Post(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray()));
		}

		/// <summary>
		/// Always answers Granted in this stub, whereas Android answers Denied for a runtime
		/// permission the user has not granted.
		/// </summary>
		public Permission CheckSelfPermission(string permission) => Permission.Granted;

		// ---- window and views --------------------------------------------------------------------------------

		public Window Window => window ?? (window = new Window(EnsureDecor()));
		public LayoutInflater LayoutInflater => new LayoutInflater(this);
		public virtual MenuInflater MenuInflater => new MenuInflater(this);
		public virtual void SetContentView(int layoutResID)
		{
			var root = EnsureDecor();
			root.RemoveAllViews();
			LayoutInflater.Inflate(layoutResID, root, true);
		}

		public virtual void SetContentView(View view)
		{
			var root = EnsureDecor();
			root.RemoveAllViews();
			root.AddView(view);
		}

		public virtual void SetContentView(View view, ViewGroup.LayoutParams @params)
		{
			var root = EnsureDecor();
			root.RemoveAllViews();
			root.AddView(view, @params);
		}

		public View FindViewById(int id) => EnsureDecor().FindViewById(id);
		public T FindViewById<T>(int id) where T : View => EnsureDecor().FindViewById<T>(id);
		public View CurrentFocus => Droid.FocusedView != null && Droid.FocusedView.RootView == decor ? Droid.FocusedView : null;
		public string Title
		{
			get => title;
			set => title = value;
		}

		/// <summary>
		/// Only stores the text, as the Title setter does; in Android, setting the title also shows
		/// it in the window's title or action bar.
		/// </summary>
		public virtual void SetTitle(int titleId) => title = GetString(titleId);

		// ---- options menu ------------------------------------------------------------------------------------

		/// <summary>Builds the options menu again (on the UI queue, once for several calls).</summary>
		public void InvalidateOptionsMenu()
		{
			if (menuPending)
				return;
			menuPending = true;
			UiThread.Post(() =>
			{
				menuPending = false;
				if (State == ActivityState.Destroyed)
					return;
				var menu = new OptionsMenu(this);
				var show = OnCreateOptionsMenu(menu);
				CreateFragmentMenus(menu);
				OnPrepareOptionsMenu(menu);
				optionsMenu = show || menu.Size() > 0 ? menu : null;
			});
		}

		internal virtual void CreateFragmentMenus(IMenu menu) { }

		/// <summary>An options item tapped: the activity first, then its fragments (as Android does).</summary>
		public virtual bool DispatchOptionsItemSelected(IMenuItem item)
		{
			return OnOptionsItemSelected(item);
		}
	}
}
