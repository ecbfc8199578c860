// Stand-in for Android.Content of Mono.Android: Context and ContextWrapper (their system work goes to the
// stand-in's Droid), Intent, IntentFilter, BroadcastReceiver, shared preferences, dialog interfaces and the
// manifest attributes the app puts on its classes.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.StandIn;

namespace Android.Content
{
	public abstract class Context() : Java.Lang.Object
	{
		public const string AlarmService = "alarm";
		public const string ConnectivityService = "connectivity";
		public const string InputMethodService = "input_method";
		public const string LayoutInflaterService = "layout_inflater";
		public const string NotificationService = "notification";
		public const string TelephonyService = "phone";
		public abstract Context ApplicationContext { get; }
		public abstract Resources Resources { get; }
		public abstract string PackageName { get; }
		public abstract PackageManager PackageManager { get; }
		public abstract ContentResolver ContentResolver { get; }
		public abstract Java.Lang.Object GetSystemService(string name);
		public abstract ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode);
		public abstract void StartActivity(Intent intent);
		public abstract ComponentName StartService(Intent service);
		public abstract bool StopService(Intent service);
		public abstract void SendBroadcast(Intent intent);
		public abstract Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter);
		public abstract void UnregisterReceiver(BroadcastReceiver receiver);
		public abstract Java.IO.File FilesDir { get; }
		public abstract Java.IO.File CacheDir { get; }

		public void StartActivity(Type type) => StartActivity(new Intent(this, type));
		public string GetString(int resId) => Resources.GetString(resId);
		public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);
	}

	/// <summary>Hands everything to its base context; the application and the stand-in's system context are the roots.</summary>
	public class ContextWrapper : Context
	{
		Context baseContext;

		public ContextWrapper() { }
		public ContextWrapper(Context baseContext)
		{
			this.baseContext = baseContext;
		}

		public Context BaseContext => baseContext ?? Droid.SystemContext;
		protected virtual void AttachBaseContext(Context @base)
		{
			// A second call replaces the base context here, whereas Android's ContextWrapper
			// throws IllegalStateException when a base context is already set.
			baseContext = @base;
		}

		internal void Attach(Context @base) => AttachBaseContext(@base);
		public override Context ApplicationContext => BaseContext.ApplicationContext;
		public override Resources Resources => BaseContext.Resources;
		public override string PackageName => BaseContext.PackageName;
		public override PackageManager PackageManager => BaseContext.PackageManager;
		public override ContentResolver ContentResolver => BaseContext.ContentResolver;
		public override Java.Lang.Object GetSystemService(string name) => Droid.GetSystemService(this, name);
		public override ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => BaseContext.GetSharedPreferences(name, mode);
		public override void StartActivity(Intent intent) => Droid.StartActivity(this, intent, -1, null);
		public override ComponentName StartService(Intent service) => Droid.StartService(this, service);
		public override bool StopService(Intent service) => Droid.StopService(service);
		public override void SendBroadcast(Intent intent) => Droid.SendBroadcast(this, intent);
		public override Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => Droid.RegisterReceiver(receiver, filter);
		public override void UnregisterReceiver(BroadcastReceiver receiver) => Droid.UnregisterReceiver(receiver);
		public override Java.IO.File FilesDir => BaseContext.FilesDir;
		public override Java.IO.File CacheDir => BaseContext.CacheDir;
	}

	public sealed class ComponentName : Java.Lang.Object
	{
		public ComponentName(Context context, Type type)
		{
			Type = type;
			// A null context gives a null PackageName here instead of Android's
			// NullPointerException, and ClassName is the type's .NET full name, whereas Xamarin's
			// constructor uses the type's Java class name.
			PackageName = context?.PackageName;
			ClassName = type.FullName;
		}

		public ComponentName(string packageName, string className)
		{
			PackageName = packageName;
			ClassName = className;
			Type = Droid.FindComponentType(className);
		}

		public Type Type { get; }
		public string PackageName { get; }
		public string ClassName { get; }
		public override string ToString() => "ComponentInfo{" + PackageName + "/" + ClassName + "}";
	}

	public class ContentResolver : Java.Lang.Object { }

	[Flags]
	public enum ActivityFlags
	{
		GrantReadUriPermission = 0x1,
		GrantWriteUriPermission = 0x2,
		NoHistory = 0x40000000,
		SingleTop = 0x20000000,
		NewTask = 0x10000000,
		MultipleTask = 0x08000000,
		ClearTop = 0x04000000,
		ForwardResult = 0x02000000,
		PreviousIsTop = 0x01000000,
		ExcludeFromRecents = 0x00800000,
		BroughtToFront = 0x00400000,
		ResetTaskIfNeeded = 0x00200000,
		LaunchedFromHistory = 0x00100000,
		ClearWhenTaskReset = 0x00080000,
		NoUserAction = 0x00040000,
		ReorderToFront = 0x00020000,
		NoAnimation = 0x00010000,
		ClearTask = 0x00008000,
		TaskOnHome = 0x00004000,
	}

	public enum FileCreationMode
	{
		Private = 0,
		WorldReadable = 1,
		WorldWriteable = 2,
		Append = 32768,
		MultiProcess = 4,
	}

	public class Intent : Java.Lang.Object, IParcelable
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionDelete = "android.intent.action.DELETE";
		public const string CategoryDefault = "android.intent.category.DEFAULT";
		public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
		public const string CategoryLauncher = "android.intent.category.LAUNCHER";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraText = "android.intent.extra.TEXT";

		Bundle extras;
		readonly List<string> categories = new List<string>();
		public Intent() { }
		public Intent(string action)
		{
			Action = action;
		}

		public Intent(string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		public Intent(Context packageContext, Type type)
		{
			Component = new ComponentName(packageContext, type);
		}

		public Intent(Intent other)
		{
			Action = other.Action;
			Data = other.Data;
			Type = other.Type;
			Flags = other.Flags;
			Component = other.Component;
			categories.AddRange(other.categories);
			if (other.extras != null)
				extras = new Bundle(other.extras);
		}

		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public string Type { get; set; }
		public ActivityFlags Flags { get; set; }
		public ComponentName Component { get; set; }
		/// <summary>
		/// This is the live list and is empty, not null, when there are no categories, whereas
		/// Android's getCategories gives null then.
		/// </summary>
		public ICollection<string> Categories => categories;
		public Bundle Extras => extras == null ? null : new Bundle(extras);

		Bundle Map => extras ?? (extras = new Bundle());
		public Intent SetAction(string action)
		{
			Action = action;
			return this;
		}

		public Intent SetData(Android.Net.Uri data)
		{
			Data = data;
			Type = null;
			return this;
		}

		public Intent SetType(string type)
		{
			Type = type;
			Data = null;
			return this;
		}

		public Intent SetDataAndType(Android.Net.Uri data, string type)
		{
			Data = data;
			Type = type;
			return this;
		}

		public Intent AddFlags(ActivityFlags flags)
		{
			Flags |= flags;
			return this;
		}

		public Intent SetFlags(ActivityFlags flags)
		{
			Flags = flags;
			return this;
		}

		public Intent AddCategory(string category)
		{
			if (!categories.Contains(category))
				categories.Add(category);
			return this;
		}

		public Intent PutExtra(string name, string value) => Put(name, value);
		public Intent PutExtra(string name, int value) => Put(name, value);
		public Intent PutExtra(string name, long value) => Put(name, value);
		public Intent PutExtra(string name, bool value) => Put(name, value);
		public Intent PutExtra(string name, double value) => Put(name, value);
		public Intent PutExtra(string name, float value) => Put(name, value);
		public Intent PutExtra(string name, byte[] value) => Put(name, value);
		public Intent PutExtra(string name, int[] value) => Put(name, value);
		public Intent PutExtra(string name, long[] value) => Put(name, value);
		public Intent PutExtra(string name, string[] value) => Put(name, value);
		public Intent PutExtra(string name, Bundle value) => Put(name, value);
		public Intent PutExtra(string name, IParcelable value) => Put(name, value);

		Intent Put(string name, object value)
		{
			Map.PutObject(name, value);
			return this;
		}

		public string GetStringExtra(string name) => extras?.GetString(name);
		public int GetIntExtra(string name, int defaultValue) => extras == null ? defaultValue : extras.GetInt(name, defaultValue);
		public long GetLongExtra(string name, long defaultValue) => extras == null ? defaultValue : extras.GetLong(name, defaultValue);
		public bool GetBooleanExtra(string name, bool defaultValue) => extras == null ? defaultValue : extras.GetBoolean(name, defaultValue);
		public double GetDoubleExtra(string name, double defaultValue) => extras == null ? defaultValue : extras.GetDouble(name, defaultValue);
		public byte[] GetByteArrayExtra(string name) => extras?.GetByteArray(name);
		public long[] GetLongArrayExtra(string name) => extras?.GetLongArray(name);

		/// <summary>Same action, data, type, class and categories (the rule PendingIntent matches by).</summary>
		public bool FilterEquals(Intent other)
		{
			// Components compare by class name alone and the intents' packages are not compared,
			// whereas Android's filterEquals compares the whole ComponentName and the package as
			// well.
			return other != null && Action == other.Action && Type == other.Type && Data?.ToString() == other.Data?.ToString()
				&& Component?.ClassName == other.Component?.ClassName
				&& categories.OrderBy(c => c).SequenceEqual(other.categories.OrderBy(c => c));
		}

		public override string ToString() => "Intent { act=" + Action + " dat=" + Data + " cmp=" + Component?.ClassName + " }";
	}

	public class IntentFilter : Java.Lang.Object
	{
		readonly List<string> actions = new List<string>();
		readonly List<string> categories = new List<string>();
		public IntentFilter() { }
		public IntentFilter(string action)
		{
			AddAction(action);
		}

		public int Priority { get; set; }

		public void AddAction(string action)
		{
			if (!actions.Contains(action))
				actions.Add(action);
		}

		public void AddCategory(string category) => categories.Add(category);
		public IEnumerable<string> Actions => actions;

		/// <summary>Matches an intent by action and (when the intent has some) categories.</summary>
		public bool Matches(Intent intent)
		{
			// Only action and categories are checked: the intent's data and type are not, though
			// on Android an intent with data or a type fails a filter that declares none.
			if (intent.Action == null || !actions.Contains(intent.Action))
				return false;
			// The default category passes even when the filter lacks it, whereas Android's
			// IntentFilter matching needs every category of the intent to be in the filter.
			return intent.Categories.All(c => categories.Contains(c) || c == Intent.CategoryDefault);
		}
	}

	public abstract class BroadcastReceiver() : Java.Lang.Object
	{
		public abstract void OnReceive(Context context, Intent intent);
	}

	public interface ISharedPreferences : Android.Runtime.IJavaObject
	{
		IDictionary<string, object> All { get; }
		bool Contains(string key);
		ISharedPreferencesEditor Edit();
		bool GetBoolean(string key, bool defValue);
		float GetFloat(string key, float defValue);
		int GetInt(string key, int defValue);
		long GetLong(string key, long defValue);
		string GetString(string key, string defValue);
		ICollection<string> GetStringSet(string key, ICollection<string> defValues);
	}

	public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
	{
		void Apply();
		ISharedPreferencesEditor Clear();
		bool Commit();
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor PutFloat(string key, float value);
		ISharedPreferencesEditor PutInt(string key, int value);
		ISharedPreferencesEditor PutLong(string key, long value);
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values);
		ISharedPreferencesEditor Remove(string key);
	}

	public interface IDialogInterface : Android.Runtime.IJavaObject
	{
		void Cancel();
		void Dismiss();
	}

	public interface IDialogInterfaceOnClickListener : Android.Runtime.IJavaObject
	{
		void OnClick(IDialogInterface dialog, int which);
	}

	public interface IDialogInterfaceOnDismissListener : Android.Runtime.IJavaObject
	{
		void OnDismiss(IDialogInterface dialog);
	}

	public interface IDialogInterfaceOnCancelListener : Android.Runtime.IJavaObject
	{
		void OnCancel(IDialogInterface dialog);
	}

	public enum DialogButtonType
	{
		Negative = -2,
		Neutral = -3,
		Positive = -1,
	}

	public class DialogClickEventArgs(int which) : EventArgs
	{
		public int Which { get; } = which;
	}

	// ---- manifest attributes (a label each; the stand-in reads them to find and start components) ----------

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute(string[] actions) : Attribute
	{
		public string[] Actions { get; } = actions;
		public string[] Categories { get; set; }
		public string DataScheme { get; set; }
		public string DataHost { get; set; }
		public string DataPath { get; set; }
		public int Priority { get; set; }
		public string Label { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class BroadcastReceiverAttribute : Attribute
	{
		public bool Enabled { get; set; } = true;
		public bool Exported { get; set; }
		public string Name { get; set; }
		public string Label { get; set; }
	}
}

namespace Android.Content.PM
{
	[Flags]
	public enum ConfigChanges
	{
		Mcc = 0x1,
		Mnc = 0x2,
		Locale = 0x4,
		Touchscreen = 0x8,
		Keyboard = 0x10,
		KeyboardHidden = 0x20,
		Navigation = 0x40,
		Orientation = 0x80,
		ScreenLayout = 0x100,
		UiMode = 0x200,
		ScreenSize = 0x400,
		SmallestScreenSize = 0x800,
		LayoutDirection = 0x2000,
		FontScale = 0x40000000,
	}

	public enum LaunchMode
	{
		Multiple = 0,
		SingleTop = 1,
		SingleTask = 2,
		SingleInstance = 3,
	}

	[Flags]
	public enum PackageInfoFlags
	{
		Activities = 0x1,
		MetaData = 0x80,
	}

	public enum Permission
	{
		Denied = -1,
		Granted = 0,
	}

	public class PackageInfo : Java.Lang.Object
	{
		public string PackageName;
		public int VersionCode;
		public string VersionName;
	}

	/// <summary>Knows one package, the app's (name and version from the AndroidManifest.xml beside the app).</summary>
	public class PackageManager : Java.Lang.Object
	{
		public class NameNotFoundException(string name) : Java.Lang.Exception(name);
		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			// Any package other than the app's throws NameNotFoundException, even one a device
			// would have installed, and the flags are ignored.
			if (packageName != Droid.PackageName)
				throw new NameNotFoundException(packageName);
			return new PackageInfo { PackageName = Droid.PackageName, VersionCode = Droid.VersionCode, VersionName = Droid.VersionName };
		}

		public PackageInfo GetPackageInfo(string packageName, int flags) => GetPackageInfo(packageName, (PackageInfoFlags)flags);
	}
}
