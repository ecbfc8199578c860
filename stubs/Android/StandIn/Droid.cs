// Stand-in for the Android system around the app (ActivityManager, the activity stack, services, broadcasts,
// system services, package info) and the API a device driver uses: start the [Application] and the launcher
// activity, find the current screen and its views, tap, type, pick list items, press back, read toasts/dialogs.
// Everything here runs on the stand-in's UI thread (see UiThread); call it there (UiThread.Invoke from elsewhere).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Views;
using Android.Widget;

namespace Android.StandIn
{
	public static class Droid
	{
		static readonly List<Activity> stack = new List<Activity>();
		static readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();
		static readonly List<(BroadcastReceiver receiver, IntentFilter filter)> receivers = new List<(BroadcastReceiver, IntentFilter)>();
		static readonly Resources resources = new Resources();
		static SystemContext systemContext;
		static string dataDirectory;
		static Java.Util.Locale locale;
		static int startedActivities;
		static bool manifestRead;
		static string packageName;
		static string versionName = "1.0";
		static int versionCode = 1;

		/// <summary>The app assembly (the one holding the [Application] and the activities).</summary>
		public static Assembly AppAssembly { get; set; }

		public static Application Application { get; private set; }

		/// <summary>The app's files folder (Context.FilesDir), under DataDirectory; a driver may fill it before the app starts.</summary>
		public static string FilesDirectory
		{
			get
			{
				var dir = Path.Combine(DataDirectory, "files");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		/// <summary>Where files, shared preferences and "external storage" go; default: a folder per process under temp.</summary>
		public static string DataDirectory
		{
			get
			{
				if (dataDirectory == null)
					dataDirectory = Path.Combine(Path.GetTempPath(), "android-standin-" + System.Environment.ProcessId);
				Directory.CreateDirectory(dataDirectory);
				return dataDirectory;
			}
			set => dataDirectory = value;
		}

		public static Java.Util.Locale CurrentLocale
		{
			get => locale ?? Java.Util.Locale.Default;
			set => locale = value;
		}

		internal static Context CurrentContextForViews { get; set; }

		public static View FocusedView { get; internal set; }

		internal static Context SystemContext => systemContext ?? (systemContext = new SystemContext());
		internal static Resources Resources => resources;

		// ---- manifest ---------------------------------------------------------------------------------------

		static void ReadManifest()
		{
			if (manifestRead)
				return;
			manifestRead = true;
			var dir = Path.GetDirectoryName(ResourceTable.ResourceDirectory);
			var file = Path.Combine(dir ?? "", "AndroidManifest.xml");
			if (File.Exists(file))
			{
				var root = XDocument.Load(file).Root;
				packageName = (string)root.Attribute("package");
				versionName = (string)root.Attribute(ResourceTable.AndroidNs + "versionName") ?? versionName;
				if (int.TryParse((string)root.Attribute(ResourceTable.AndroidNs + "versionCode"), out var code))
					versionCode = code;
			}
			if (string.IsNullOrEmpty(packageName))
				packageName = (AppAssembly ?? ResourceTable.AppResourceType?.Assembly)?.GetName().Name?.ToLowerInvariant() ?? "app";
		}

		public static string PackageName
		{
			get
			{
				ReadManifest();
				return packageName;
			}
		}

		public static string VersionName
		{
			get
			{
				ReadManifest();
				return versionName;
			}
		}

		public static int VersionCode
		{
			get
			{
				ReadManifest();
				return versionCode;
			}
		}

		// ---- start ------------------------------------------------------------------------------------------

		/// <summary>
		/// Creates the app's [Application] class (or a plain Application) and calls its OnCreate, on the UI thread.
		/// When no UI thread exists yet, the calling thread becomes it (pump it with UiThread.RunUntilIdle).
		/// </summary>
		public static Application StartApplication(Assembly appAssembly)
		{
			if (UiThread.Thread == null)
				UiThread.Attach();
			return UiThread.Invoke(() =>
			{
				AppAssembly = appAssembly;
				var type = appAssembly?.GetTypes().FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null)
					?? typeof(Application);
				var ctor = type.GetConstructor(new[] { typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership) });
				var app = ctor != null
					? (Application)ctor.Invoke(new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer })
					: (Application)Activator.CreateInstance(type, true);
				app.Attach(SystemContext);
				Application = app;
				app.OnCreate();
				return app;
			});
		}

		/// <summary>The activity marked [Activity(MainLauncher = true)] in the app assembly.</summary>
		public static Type FindLauncherActivity()
		{
			return AppTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
		}

		/// <summary>Starts the launcher activity as the home screen would (the start itself runs on the UI queue).</summary>
		public static void StartLauncher()
		{
			var type = FindLauncherActivity() ?? throw new InvalidOperationException("No [Activity(MainLauncher = true)] in " + AppAssembly);
			var intent = new Intent(Intent.ActionMain);
			intent.AddCategory(Intent.CategoryLauncher);
			intent.Component = new ComponentName(Application ?? SystemContext, type);
			intent.AddFlags(ActivityFlags.NewTask);
			UiThread.Invoke(() => StartActivity(Application ?? SystemContext, intent, -1, null));
		}

		/// <summary>Opens a link as a browser or another app would: ACTION_VIEW with the link, in a new task.</summary>
		public static void OpenUrl(string url)
		{
			var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
			intent.AddFlags(ActivityFlags.NewTask);
			UiThread.Invoke(() => StartActivity(Application ?? SystemContext, intent, -1, null));
		}

		/// <summary>The home button: the top activity stops and the app is in the background.</summary>
		public static void Home() => UiThread.Invoke(() => { if (CurrentActivity != null) StopActivity(CurrentActivity); });

		/// <summary>Back from the recent apps: the top activity starts and resumes again.</summary>
		public static void Return() => UiThread.Invoke(() => { if (CurrentActivity != null) BringUp(CurrentActivity); });

		static IEnumerable<Type> AppTypes()
		{
			var asm = AppAssembly ?? ResourceTable.AppResourceType?.Assembly;
			if (asm == null)
				return Enumerable.Empty<Type>();
			try
			{
				return asm.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return e.Types.Where(t => t != null);
			}
		}

		internal static Type FindComponentType(string className)
		{
			if (className == null)
				return null;
			foreach (var t in AppTypes())
				if (string.Equals(t.FullName, className, StringComparison.OrdinalIgnoreCase) || t.Name == className)
					return t;
			return null;
		}

		// ---- activities -------------------------------------------------------------------------------------

		/// <summary>The activity stack, bottom first (activities not yet destroyed).</summary>
		public static IReadOnlyList<Activity> Activities => stack.ToList();
		public static Activity CurrentActivity => stack.Count == 0 ? null : stack[stack.Count - 1];

		/// <summary>Set once the last activity has finished (the app left the screen).</summary>
		public static bool AllActivitiesFinished { get; private set; }

		/// <summary>Intents no activity of the app handles (browser, mail, installer...): recorded, not run.</summary>
		public static readonly List<Intent> ExternalIntents = new List<Intent>();
		public static event Action<Activity> ActivityResumed;
		internal static void StartActivity(Context from, Intent intent, int requestCode, Activity resultTo)
		{
			if (intent == null)
				throw new ArgumentNullException(nameof(intent));
			var type = ResolveActivity(intent);
			if (type == null)
			{
				ExternalIntents.Add(intent);
				Console.Error.WriteLine("[android] external intent: " + intent + (intent.Data != null ? " " + intent.Data : ""));
				return;
			}
			var copy = new Intent(intent);
			UiThread.Post(() => Launch(copy, type, requestCode, resultTo));
		}

		static Type ResolveActivity(Intent intent)
		{
			var t = intent.Component?.Type;
			if (t != null)
				return typeof(Activity).IsAssignableFrom(t) ? t : null;
			if (intent.Action == null)
				return null;
			foreach (var c in AppTypes().Where(x => typeof(Activity).IsAssignableFrom(x) && !x.IsAbstract))
			{
				foreach (var f in c.GetCustomAttributes<IntentFilterAttribute>())
				{
					if (f.Actions == null || !f.Actions.Contains(intent.Action))
						continue;
					if (f.DataScheme != null && intent.Data?.Scheme != f.DataScheme)
						continue;
					if (f.DataHost != null && intent.Data?.Host != f.DataHost)
						continue;
					if (f.DataPath != null && intent.Data?.Path != f.DataPath)
						continue;
					return c;
				}
			}
			return null;
		}

		static void Launch(Intent intent, Type type, int requestCode, Activity resultTo)
		{
			var flags = intent.Flags;
			var attr = type.GetCustomAttribute<ActivityAttribute>();
			var launchMode = attr?.LaunchMode ?? LaunchMode.Multiple;
			var existing = stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
			var top = CurrentActivity;

			if ((flags & ActivityFlags.ClearTask) != 0 && (flags & ActivityFlags.NewTask) != 0)
			{
				foreach (var a in stack.ToList())
					a.finishing = true;
				if (top != null && top.State == ActivityState.Resumed)
					top.PerformPause();
				foreach (var a in stack.ToList())
					DestroyActivity(a);
				top = null;
				existing = null;
			}
			else if (existing != null && ((flags & ActivityFlags.ClearTop) != 0 || launchMode == LaunchMode.SingleTask))
			{
				var above = stack.Skip(stack.IndexOf(existing) + 1).ToList();
				var reuse = (flags & ActivityFlags.SingleTop) != 0 || launchMode == LaunchMode.SingleTask || launchMode == LaunchMode.SingleTop;
				if (top != null && top.State == ActivityState.Resumed && (above.Count > 0 || !reuse))
					top.PerformPause();
				foreach (var a in above)
				{
					a.finishing = true;
					DestroyActivity(a);
				}
				if (reuse)
				{
					existing.PerformNewIntent(intent);
					BringUp(existing);
					return;
				}
				existing.finishing = true;
				DestroyActivity(existing);
				top = CurrentActivity;
			}
			else if (existing != null && (flags & ActivityFlags.ReorderToFront) != 0)
			{
				if (existing != top)
				{
					if (top != null && top.State == ActivityState.Resumed)
						top.PerformPause();
					stack.Remove(existing);
					stack.Add(existing);
					existing.PerformNewIntent(intent);
					BringUp(existing);
					if (top != null && !top.IsFinishing)
						StopActivity(top);
				}
				else
					existing.PerformNewIntent(intent);
				return;
			}
			else if (top != null && top.GetType() == type && ((flags & ActivityFlags.SingleTop) != 0 || launchMode == LaunchMode.SingleTop))
			{
				top.PerformNewIntent(intent);
				return;
			}

			if (top != null && top.State == ActivityState.Resumed)
				top.PerformPause();
			var activity = (Activity)Activator.CreateInstance(type, true);
			activity.AttachActivity(Application ?? SystemContext, intent, requestCode, resultTo);
			stack.Add(activity);
			AllActivitiesFinished = false;
			activity.PerformCreate(null);
			if (activity.IsFinishing)
			{
				DeliverResult(activity);
				DestroyActivity(activity);
				var below = CurrentActivity;
				if (below != null)
					BringUp(below);
				return;
			}
			activity.PerformStart();
			activity.PerformPostCreate(null);
			activity.PerformResume();
			ActivityResumed?.Invoke(activity);
			if (top != null && top != activity && !top.IsFinishing && top.State != ActivityState.Destroyed)
				StopActivity(top);
		}

		static void BringUp(Activity a)
		{
			if (a.State == ActivityState.Stopped)
			{
				a.PerformRestart();
				a.PerformStart();
			}
			if (a.State == ActivityState.Started || a.State == ActivityState.Paused)
			{
				a.PerformResume();
				ActivityResumed?.Invoke(a);
			}
		}

		static void StopActivity(Activity a)
		{
			if (a.State == ActivityState.Resumed)
				a.PerformPause();
			if (a.State == ActivityState.Paused || a.State == ActivityState.Started)
			{
				a.PerformSaveInstanceState();
				a.PerformStop();
			}
		}

		static void DestroyActivity(Activity a)
		{
			if (a.State == ActivityState.Resumed)
				a.PerformPause();
			if (a.State == ActivityState.Paused || a.State == ActivityState.Started)
				a.PerformStop();
			stack.Remove(a);
			if (a.State != ActivityState.Destroyed)
				a.PerformDestroy();
			foreach (var d in dialogs.Where(d => d.Context == a).ToList())
				d.Dismiss();
			if (stack.Count == 0)
				AllActivitiesFinished = true;
		}

		/// <summary>Activity.Finish: done on the UI queue, as Android schedules it.</summary>
		internal static void Finish(Activity a)
		{
			UiThread.Post(() =>
			{
				if (a.State == ActivityState.Destroyed || !stack.Contains(a))
					return;
				var wasTop = CurrentActivity == a;
				if (wasTop && a.State == ActivityState.Resumed)
					a.PerformPause();
				stack.Remove(a);
				DeliverResult(a);
				if (wasTop && CurrentActivity != null)
					BringUp(CurrentActivity);
				stack.Add(a);
				DestroyActivity(a);
			});
		}

		static void DeliverResult(Activity a)
		{
			if (a.ResultTo != null && a.RequestCode >= 0 && a.ResultTo.State != ActivityState.Destroyed)
				a.ResultTo.PerformActivityResult(a.RequestCode, a.ResultCode, a.ResultData);
		}

		internal static void ActivityStarted()
		{
			if (startedActivities++ == 0)
				Android.Arch.Lifecycle.ProcessLifecycleOwner.Instance.Dispatch(true);
		}

		internal static void ActivityStopped()
		{
			if (--startedActivities == 0)
				Android.Arch.Lifecycle.ProcessLifecycleOwner.Instance.Dispatch(false);
		}

		/// <summary>
		/// For tests: destroys the activities and services, forgets receivers, dialogs, toasts, notifications, alarms,
		/// preferences, the application and the UI queue's pending work, so the next test starts afresh.
		/// </summary>
		public static void Reset()
		{
			UiThread.Invoke(() =>
			{
				foreach (var a in Enumerable.Reverse(stack.ToList()))
				{
					a.finishing = true;
					DestroyActivity(a);
				}
				foreach (var t in services.Keys.ToList())
					StopService(t);
				lock (receivers)
					receivers.Clear();
				lock (preferences)
					preferences.Clear();
				lock (systemServices)
					systemServices.Clear();
				lock (Notifications)
					Notifications.Clear();
				dialogs.Clear();
				Toasts.Clear();
				ExternalIntents.Clear();
				startedActivities = 0;
				FocusedView = null;
				Application = null;
				AllActivitiesFinished = false;
				Android.Support.V4.Content.LocalBroadcastManager.Reset();
				PendingIntent.Reset();
				Android.Arch.Lifecycle.ProcessLifecycleOwner.Instance.Lifecycle.observers.Clear();
			});
			UiThread.Clear();
		}

		// ---- driver -----------------------------------------------------------------------------------------

		/// <summary>The top dialog if one shows, else the current activity's content view.</summary>
		public static View CurrentRootView
		{
			get
			{
				var d = dialogs.LastOrDefault(x => x.IsShowing);
				if (d != null)
					return d.ContentRoot;
				return CurrentActivity?.ContentRoot;
			}
		}

		public static View FindView(int id) => CurrentRootView?.FindViewById(id);

		/// <summary>Finds a view of the current screen by its id name (Resource.Id.name).</summary>
		public static View FindView(string idName)
		{
			var id = ResourceTable.GetId("id", idName);
			return id == 0 ? null : FindView(id);
		}

		/// <summary>Walks a view tree (depth first), including the views of shown dialogs when root is null.</summary>
		public static IEnumerable<View> Walk(View root)
		{
			if (root == null)
				yield break;
			yield return root;
			if (root is ViewGroup g)
				foreach (var c in g.Children.ToList())
					foreach (var v in Walk(c))
						yield return v;
		}

		/// <summary>The shown views of a tree, one a line, indented by depth: class, #id name, text (what a driver prints for `screen`).</summary>
		public static string Dump(View root)
		{
			var sb = new System.Text.StringBuilder();
			void Add(View v, int depth)
			{
				if (v.Visibility != ViewStates.Visible)
					return;
				sb.Append(new string(' ', depth * 2)).Append(v).Append(v.Enabled ? "" : " (disabled)").Append('\n');
				if (v is ViewGroup g)
					foreach (var c in g.Children)
						Add(c, depth + 1);
			}
			if (root != null)
				Add(root, 0);
			return sb.ToString();
		}

		/// <summary>A tap as the user makes it: only on a shown, enabled view; false when nothing handled it.</summary>
		public static bool Tap(View view)
		{
			if (view == null || !view.IsShown || !view.Enabled)
				return false;
			// The touch goes to the innermost clickable view; a row of a list goes to its list.
			for (View child = view, v = view; v != null; child = v, v = v.ParentGroup)
			{
				if (v is AdapterView av && v != view)
				{
					var position = av.IndexOfChild(child);
					return av.PerformItemClick(child, position, av.ItemIdAt(position));
				}
				if (v.Clickable || v is CompoundButton)
					return v.Enabled && v.PerformClick();
			}
			return view.PerformClick();
		}

		/// <summary>Types text into a text field (replacing its text, firing its text watchers).</summary>
		public static bool Type(View view, string text)
		{
			if (!(view is TextView tv) || !view.IsShown || !view.Enabled)
				return false;
			tv.RequestFocus();
			tv.Text = text;
			return true;
		}

		/// <summary>Picks the item at a position of a list, spinner, grid, expandable list or recycler view, a calendar's day or a number picker's value.</summary>
		public static bool PickItem(View list, int position)
		{
			switch (list)
			{
				case Spinner spinner:
					spinner.SetSelection(position);
					return true;
				case AdapterView av:
					var row = av.GetChildAt(position);
					return av.PerformItemClick(row, position, av.ItemIdAt(position));
				case Android.Support.V7.Widget.RecyclerView rv:
					var holderView = rv.GetChildAt(position);
					return holderView != null && Tap(holderView);
				case Android.Support.V4.View.ViewPager pager:
					pager.CurrentItem = position;
					return true;
				case MonoDroid.TimesSquare.CalendarPickerView calendar:
					// A day cell, counted from the 1st of the month shown (past its end, the next month's first days).
					calendar.SelectDate(calendar.ActiveMonth.AddDays(position));
					return true;
				case NumberPicker picker:
					picker.PickValue(position);
					return true;
			}
			return false;
		}

		/// <summary>The back key: cancels the top dialog, else goes to the activity's OnBackPressed.</summary>
		public static void Back()
		{
			var d = dialogs.LastOrDefault(x => x.IsShowing);
			if (d != null)
			{
				if (d.IsCancelable)
					d.Cancel();
				return;
			}
			CurrentActivity?.OnBackPressed();
		}

		/// <summary>Selects an options-menu item (or the home/up button, Android.Resource.Id.Home) of the current activity.</summary>
		public static bool SelectMenuItem(int id)
		{
			var a = CurrentActivity;
			if (a == null)
				return false;
			var item = a.OptionsMenu?.FindItem(id) as OptionsMenuItem;
			if (item == null && id == Android.Resource.Id.Home)
				item = new OptionsMenuItem(a, id);
			if (item == null || !item.IsVisible || !item.IsEnabled)
				return false;
			// An item shown as an action view is tapped on that view, as on Android.
			if (item.ActionView != null && item.ActionView.PerformClick())
				return true;
			return a.DispatchOptionsItemSelected(item);
		}

		// ---- toasts, dialogs, notifications -----------------------------------------------------------------

		public static readonly List<string> Toasts = new List<string>();
		public static event Action<string> ToastShown;
		internal static void ShowToast(string text)
		{
			Toasts.Add(text);
			ToastShown?.Invoke(text);
		}

		static readonly List<Dialog> dialogs = new List<Dialog>();

		/// <summary>The dialogs showing now, oldest first.</summary>
		public static IReadOnlyList<Dialog> Dialogs => dialogs.Where(d => d.IsShowing).ToList();
		public static event Action<Dialog> DialogShown;
		internal static void DialogVisibility(Dialog d, bool showing)
		{
			dialogs.Remove(d);
			if (showing)
			{
				dialogs.Add(d);
				DialogShown?.Invoke(d);
			}
		}

		/// <summary>Notifications posted by id (NotificationManager.Notify), until cancelled.</summary>
		public static readonly Dictionary<int, Notification> Notifications = new Dictionary<int, Notification>();

		// ---- services ---------------------------------------------------------------------------------------

		/// <summary>Running services by class.</summary>
		public static IReadOnlyDictionary<Type, Service> Services => services;
		internal static ComponentName StartService(Context from, Intent intent)
		{
			var type = ResolveService(intent);
			if (type == null)
				return null;
			var copy = new Intent(intent);
			UiThread.Post(() =>
			{
				if (!services.TryGetValue(type, out var service))
				{
					service = (Service)Activator.CreateInstance(type, true);
					service.Attach(Application ?? SystemContext);
					services[type] = service;
					service.OnCreate();
				}
				service.DeliverStart(copy);
			});
			return new ComponentName(from, type);
		}

		static Type ResolveService(Intent intent)
		{
			var t = intent.Component?.Type;
			if (t != null)
				return typeof(Service).IsAssignableFrom(t) ? t : null;
			if (intent.Action == null)
				return null;
			return AppTypes().FirstOrDefault(c => typeof(Service).IsAssignableFrom(c) && !c.IsAbstract
				&& c.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions != null && f.Actions.Contains(intent.Action)));
		}

		internal static bool StopService(Intent intent)
		{
			var type = ResolveService(intent);
			if (type == null || !services.ContainsKey(type))
				return false;
			UiThread.Post(() => StopService(type));
			return true;
		}

		internal static void StopService(Type type)
		{
			if (services.TryGetValue(type, out var s))
			{
				services.Remove(type);
				s.OnDestroy();
			}
		}

		// ---- broadcasts -------------------------------------------------------------------------------------

		internal static Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
		{
			lock (receivers)
				receivers.Add((receiver, filter));
			return null;
		}

		internal static void UnregisterReceiver(BroadcastReceiver receiver)
		{
			lock (receivers)
			{
				if (receivers.RemoveAll(r => r.receiver == receiver) == 0)
					throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
			}
		}

		/// <summary>Context.SendBroadcast: to registered receivers and to the app's [BroadcastReceiver] classes whose filter matches (on the UI queue).</summary>
		internal static void SendBroadcast(Context from, Intent intent)
		{
			var copy = new Intent(intent);
			UiThread.Post(() =>
			{
				var target = copy.Component?.Type;
				if (target != null)
				{
					if (typeof(BroadcastReceiver).IsAssignableFrom(target))
						((BroadcastReceiver)Activator.CreateInstance(target, true)).OnReceive(Application ?? SystemContext, copy);
					return;
				}
				List<BroadcastReceiver> matched;
				lock (receivers)
					matched = receivers.Where(r => r.filter.Matches(copy)).OrderByDescending(r => r.filter.Priority).Select(r => r.receiver).ToList();
				foreach (var r in matched)
					r.OnReceive(from, copy);
				foreach (var c in AppTypes().Where(x => typeof(BroadcastReceiver).IsAssignableFrom(x) && !x.IsAbstract && x.GetCustomAttribute<BroadcastReceiverAttribute>() != null))
				{
					if (c.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions != null && f.Actions.Contains(copy.Action)))
						((BroadcastReceiver)Activator.CreateInstance(c, true)).OnReceive(Application ?? SystemContext, copy);
				}
			});
		}

		// ---- system services --------------------------------------------------------------------------------

		static readonly Dictionary<string, Java.Lang.Object> systemServices = new Dictionary<string, Java.Lang.Object>();
		internal static Java.Lang.Object GetSystemService(Context context, string name)
		{
			switch (name)
			{
				case Context.LayoutInflaterService:
					return new LayoutInflater(context);
				case Context.InputMethodService:
					return Shared(name, () => new Android.Views.InputMethods.InputMethodManager());
				case Context.AlarmService:
					return Shared(name, () => new AlarmManager());
				case Context.NotificationService:
					return Shared(name, () => new NotificationManager());
				case Context.ConnectivityService:
					return Shared(name, () => new Android.Net.ConnectivityManager());
				case Context.TelephonyService:
					return Shared(name, () => new Android.Telephony.TelephonyManager());
			}
			return null;
		}

		static Java.Lang.Object Shared(string name, Func<Java.Lang.Object> create)
		{
			lock (systemServices)
			{
				if (!systemServices.TryGetValue(name, out var s))
					systemServices[name] = s = create();
				return s;
			}
		}

		// ---- shared preferences -----------------------------------------------------------------------------

		static readonly Dictionary<string, SharedPreferences> preferences = new Dictionary<string, SharedPreferences>();
		internal static ISharedPreferences GetSharedPreferences(string name)
		{
			lock (preferences)
			{
				if (!preferences.TryGetValue(name, out var p))
					preferences[name] = p = new SharedPreferences();
				return p;
			}
		}

		// ---- helpers for views ------------------------------------------------------------------------------

		/// <summary>android:onClick="Name": calls the public method Name(View) of the activity the view belongs to.</summary>
		internal static void InvokeOnClickMethod(View view, string methodName)
		{
			var target = view.Context;
			var m = target?.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(View) }, null);
			if (m == null)
				throw new Java.Lang.IllegalStateException("Could not find method " + methodName + "(View) in " + target?.GetType());
			m.Invoke(target, new object[] { view });
		}

		/// <summary>A &lt;fragment android:name=".."&gt; in a layout: created and added to the activity's fragment manager.</summary>
		internal static void AddLayoutFragment(Context context, string className, ViewGroup holder, string tag)
		{
			if (!(context is Android.Support.V4.App.FragmentActivity host))
				throw new InflateException("<fragment> needs a FragmentActivity, not " + context?.GetType());
			var type = FindComponentType(className) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className, false)).FirstOrDefault(t => t != null);
			if (type == null)
				throw new InflateException("<fragment>: no class " + className);
			var fragment = (Android.Support.V4.App.Fragment)Activator.CreateInstance(type, true);
			host.SupportFragmentManager.AddInLayout(fragment, holder, tag);
		}
	}

	/// <summary>The root context under the application: resources, package, files, preferences.</summary>
	sealed class SystemContext : Context
	{
		public override Context ApplicationContext => (Context)Droid.Application ?? this;
		public override Resources Resources => Droid.Resources;
		public override string PackageName => Droid.PackageName;
		public override PackageManager PackageManager { get; } = new PackageManager();
		public override ContentResolver ContentResolver { get; } = new ContentResolver();
		public override Java.Lang.Object GetSystemService(string name) => Droid.GetSystemService(this, name);
		public override ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => Droid.GetSharedPreferences(name);
		public override void StartActivity(Intent intent) => Droid.StartActivity(this, intent, -1, null);
		public override ComponentName StartService(Intent service) => Droid.StartService(this, service);
		public override bool StopService(Intent service) => Droid.StopService(service);
		public override void SendBroadcast(Intent intent) => Droid.SendBroadcast(this, intent);
		public override Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => Droid.RegisterReceiver(receiver, filter);
		public override void UnregisterReceiver(BroadcastReceiver receiver) => Droid.UnregisterReceiver(receiver);
		public override Java.IO.File FilesDir => new Java.IO.File(Droid.FilesDirectory);

		public override Java.IO.File CacheDir
		{
			get
			{
				var dir = Path.Combine(Droid.DataDirectory, "cache");
				Directory.CreateDirectory(dir);
				return new Java.IO.File(dir);
			}
		}
	}

	/// <summary>SharedPreferences: a map in memory for the life of the process; an editor's changes land on Commit/Apply.</summary>
	sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
	{
		readonly Dictionary<string, object> map = new Dictionary<string, object>();

		T Get<T>(string key, T def)
		{
			lock (map)
			{
				if (!map.TryGetValue(key, out var v))
					return def;
				if (v is T t)
					return t;
				throw new Java.Lang.ClassCastException(v.GetType().Name + " cannot be cast to " + typeof(T).Name);
			}
		}

		public IDictionary<string, object> All
		{
			get
			{
				lock (map)
					return new Dictionary<string, object>(map);
			}
		}

		public bool Contains(string key)
		{
			lock (map)
				return map.ContainsKey(key);
		}

		public ISharedPreferencesEditor Edit() => new Editor(this);
		public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
		public float GetFloat(string key, float defValue) => Get(key, defValue);
		public int GetInt(string key, int defValue) => Get(key, defValue);
		public long GetLong(string key, long defValue) => Get(key, defValue);
		public string GetString(string key, string defValue) => Get(key, defValue);
		public ICollection<string> GetStringSet(string key, ICollection<string> defValues) => Get(key, defValues);

		sealed class Editor(SharedPreferences owner) : Java.Lang.Object, ISharedPreferencesEditor
		{
			readonly List<Action<Dictionary<string, object>>> changes = new List<Action<Dictionary<string, object>>>();
			public void Apply() => Commit();
			public bool Commit()
			{
				lock (owner.map)
					foreach (var change in changes)
						change(owner.map);
				changes.Clear();
				return true;
			}

			ISharedPreferencesEditor Put(string key, object value)
			{
				changes.Add(m =>
				{
					if (value == null)
						m.Remove(key);
					else
						m[key] = value;
				});
				return this;
			}

			public ISharedPreferencesEditor Clear()
			{
				changes.Insert(0, m => m.Clear());
				return this;
			}

			public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
			public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
			public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
			public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
			public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
			public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values) => Put(key, values?.ToList());
			public ISharedPreferencesEditor Remove(string key) => Put(key, null);
		}
	}
}

namespace Java.Lang
{
	public class ClassCastException(string message) : Exception(message);
}
