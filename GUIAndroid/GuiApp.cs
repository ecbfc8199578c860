/*
 * Android application object that restores saved state into the core layer's static fields at
 * process start, wires event handlers and drives a background service. OnCreate first initializes
 * local settings, which every later step reads. It then loads the CUD value and the core server
 * lists from settings or from a JSON file. It subscribes handlers that write those values back
 * when the core raises its events. The hybrid cart is saved when the app goes to the background
 * and reloaded when it returns. Startup, authorization changes and segment changes each send an
 * action intent to PeriodicTasksService; helper methods build device info and a crash-report mail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using Core.BL.Managers;
using Core.DL;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Preferences;
using Android.Support.V4.Content;
using Android.Telephony;
using Android.Util;
using Java.Util;

using fastJSON;

using HockeyApp.Android;
using static Core.BL.Managers.AuthorizationManager;
using Android.Arch.Lifecycle;
using static Android.Arch.Lifecycle.Lifecycle;
using Android.Provider;

namespace GUIAndroid
{
	[Application]
	public class GuiApp : Application, ILifecycleObserver
	{
		/// <summary>
		/// Holds the running instance once OnCreate assigns it; static callers that read Current
		/// before then get null.
		/// </summary>
		static GuiApp current;
		/// <summary>
		/// SaveCart writes and LoadCart reads through this file and key, so the cart comes back
		/// only while both methods use the same pair.
		/// </summary>
		const string CartPreferencesName = "cart";
		const string HybridCartKey = "hybrid_cart_key";

		public static GuiApp Current { get { return current; } set { current = value; } }

		/// <summary>
		/// The extra of the update notification's intents that tells MainScreen whether to start the update service.
		/// </summary>
		public const string RUN_UPDATE_SERVICE = "RUN_UPDATE_SERVICE";

		public const string UserAgent = "CPAB";
		public string GetUserAgent() { return "CPAB"; }
		readonly string logTag = "GuiApp";

		/// <summary>
		/// Constructor the Xamarin runtime calls when Android creates the application object from
		/// Java; it adds nothing to the base.
		/// </summary>
		public GuiApp(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{ 
		}

		/// <summary>
		/// Opens a mail app with a crash report for ex and the exception that started the failure.
		/// Every error, including a null exception argument, is written to the console and nothing
		/// is sent.
		/// </summary>
		protected void SendCrashMail(Exception ex, Exception exInitial)
		{
			try
			{
				var mail = new Intent("android.intent.action.SENDTO");
				// Device name and version each have their own try, so a failed lookup leaves an
				// empty string and the report is still sent.
				var deviceName = "";
				try
				{
					deviceName = getDeviceName();
				}
				catch (Exception deEx)
				{
					Console.WriteLine(deEx.Message);
				}
				string version = "";
				try
				{
					var info = PackageManager.GetPackageInfo(PackageName, 0);
					version = string.Format("v{0} (build {1})", info.VersionName, info.VersionCode);
				}
				catch (Exception dvEx)
				{
					Console.WriteLine(dvEx.Message);
				}


				mail.PutExtra(Intent.ExtraText, string.Format("Version: {0}, Device: {1}\r\nMessage: {2}\r\nStackTrace: {3}\r\n\r\nInitial exception:\r\nMessage: {4}\r\nStackTrace: {5}", version, deviceName, ex.Message, ex.StackTrace, exInitial.Message, exInitial.StackTrace));
				mail.SetType("message/rfc822");
				mail.PutExtra(Intent.ExtraEmail, new string[] { "crash-reports@mail.example" });
				mail.PutExtra(Intent.ExtraSubject, string.Format("Crash report: {0}", deviceName));
				// NewTask is needed because the activity is started from the application context,
				// not from an activity.
				mail.SetFlags(ActivityFlags.NewTask);
				StartActivity(mail);
			}

			catch (Exception mailEx)
			{
				Console.WriteLine(mailEx.Message);
			}
		}

		/// <summary>
		/// Saves each CUD value the core raises under the same settings key that SetCud reads on
		/// the next start; write errors are ignored.
		/// </summary>
		protected void OnCudValueReceived(object sender, BaseSource.CudEventArgs e)
		{
			try
			{
				SettingsManager.localSettings.PutValue("kdsd", e.CUD).Commit();
			}
			catch (Exception)
			{ }
		}

		/// <summary>
		/// Serializes the core hybrid cart into private shared preferences; Apply writes it
		/// asynchronously.
		/// </summary>
		public static void SaveCart(Context context)
		{
			// Save hybrid cart
			using (var sharedPref = context.GetSharedPreferences(CartPreferencesName, FileCreationMode.Private))
				sharedPref.Edit()
				.PutString(HybridCartKey, Core.BL.Managers.HybridCartManager.SaveCart())
				.Apply();
		}

		/// <summary>
		/// An empty string is passed to the cart manager when no cart has been saved yet.
		/// </summary>
		public static void LoadCart(Context context)
		{
			// Restore hybrid cart
			using (var sharedPref = context.GetSharedPreferences(CartPreferencesName, FileCreationMode.Private))
				Core.BL.Managers.HybridCartManager.LoadCart(sharedPref.GetString(HybridCartKey, string.Empty));
		}

		/// <summary>
		/// The process lifecycle sends ON_STOP when the app's last visible activity stops, so the
		/// cart is saved each time the whole app goes to the background; Export makes the method
		/// callable from Java.
		/// </summary>
		[Lifecycle.Event.OnStop]
		[Java.Interop.Export]
		public void OnAppBackgrounded(ILifecycleOwner owner)
		{
			Android.Util.Log.Debug(logTag, "AppBackgrounded");
			SaveCart(this);
		}

		[Java.Interop.Export]
		[Lifecycle.Event.OnStart]
		public void OnAppForegrounded(ILifecycleOwner owner)
		{
			Android.Util.Log.Debug(logTag, "AppForegrounded");
			LoadCart(this);
		}

		public override void OnCreate()
		{
			base.OnCreate();

			// This must come first, because the Tor check, SetCud, RestoreCoreServers and the
			// update check below all read these settings.
			SettingsManager.localSettings.Initialize(string.Concat(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "/.fmb30settings"), true);

			Current = this;

			// Watch foregrounding of app
			ProcessLifecycleOwner.Get().Lifecycle.AddObserver(this);

			// This handler is subscribed before SetCud, so a CUD value raised from here on is
			// saved.
			BaseSource.CudValueReceived += OnCudValueReceived;

			string userAgent = GetUserAgent();
			int versionCode = GetVersionCode();
			// GetVersionCode returns -1 when the package lookup fails, so the core then receives
			// "-1".
			BaseSource.SetUserAgent(userAgent, versionCode.ToString());

			BaseSource.SourcesSyncronized += OnSourcesSynchronized;

			// Tor is enabled only when the custom-location preference is on and the stored
			// torEnabled value is above zero; that long is cast to int.
			if (PreferenceManager.GetDefaultSharedPreferences(ApplicationContext).GetBoolean("isCustomLocation", false))
			{
				long tor = SettingsManager.localSettings.GetLong("torEnabled", 0L);
				if (tor > 0)
				{
					Core.DL.BaseSource.EnableTorProxy((int)tor);
				}
			}

			SetCud();

			// The file name is appended to the files directory with no separator added here.
			string path = FilesDir.Path + Core.DL.BaseSource.CONST_COREIP_FNAME;
			if (File.Exists(path))
			{
				List<CoreServer> sv;
				var list = JSON.Parse(File.ReadAllText(path));
				sv = new List<CoreServer>();
				// If the parsed JSON is not a list, the loop runs over an empty list and CoreIPs
				// becomes an empty array. Entries that FromJSON turns into null are skipped.
				foreach (object item in (list as List<object> ?? new List<object>()))
				{
					Core.DL.CoreServer srv = Core.DL.CoreServer.FromJSON(item);
					if (srv != null)
					{
						sv.Add(srv);
					}
				}
				Core.DL.BaseSource.CoreIPs = sv.ToArray();
			}
			else
			{
				// Without the file, the server lists come from settings. The service is told about
				// the current segment and game only when a segment with a nonzero Id is active.
				RestoreCoreServers();

				if (SegmentsManager.ActiveSegment.Id != 0)
				{
					var serviceIntent = new Intent(this.ApplicationContext, typeof(GUIAndroidService.PeriodicTasksService));
					serviceIntent.SetAction(GUIAndroidService.PeriodicTasksService.ACTION_CURRENT_SEGMENT_CHANGED);
					this.StartService(serviceIntent);
					serviceIntent = new Intent(this.ApplicationContext, typeof(GUIAndroidService.PeriodicTasksService));
					serviceIntent.SetAction(GUIAndroidService.PeriodicTasksService.ACTION_CURRENT_GAME_CHANGED);
					this.StartService(serviceIntent);
				}
			}

			// Each authorization change sends the service an action through UpdateStatus.
			AuthorizationChanged += UpdateStatus;

			versionCode = GetVersionCode();
			UpdateManager.InstalledVersion = versionCode.ToString();
			var startIntent = new Intent(this.ApplicationContext, typeof(GUIAndroidService.PeriodicTasksService));
			startIntent.SetAction(GUIAndroidService.PeriodicTasksService.ACTION_APP_STARTED);
			this.StartService(startIntent);

			// A skipped update is sent again to the service, using the version, URL and notes
			// stored in settings.
			if (SettingsManager.localSettings.GetBool(CockpitApp.CONST_SKIP_UPDATE, false))
			{
				var updateIntent = new Intent(this.ApplicationContext, typeof(GUIAndroidService.PeriodicTasksService));
				updateIntent.SetAction(GUIAndroidService.PeriodicTasksService.ACTION_SKIPPED_UPDATE);
				updateIntent.PutExtra(GUIAndroidService.PeriodicTasksService.EXTRA_UPDATE_VERSION, SettingsManager.localSettings.GetString(CockpitApp.CONST_UPDATE_VERSION, null))
					.PutExtra(GUIAndroidService.PeriodicTasksService.EXTRA_UPDATE_URL, SettingsManager.localSettings.GetString(CockpitApp.CONST_UPDATE_URL, null))
					.PutExtra(GUIAndroidService.PeriodicTasksService.EXTRA_UPDATE_NOTES, SettingsManager.localSettings.GetString(CockpitApp.CONST_UPDATE_NOTES, null));
				this.StartService(updateIntent);
				updateIntent = new Intent(this.ApplicationContext, typeof(GUIAndroidService.PeriodicTasksService));
				updateIntent.SetAction(GUIAndroidService.PeriodicTasksService.ACTION_SKIPPED_UPDATE);
				this.StartService(updateIntent);
			}

			// Every change of the active segment sends the service the same two actions that
			// startup sends.
			SegmentsManager.ActiveSegmentChangedEvent += (Core.BL.Segment obj) =>
			{
				// force restarting the hitting of the server for updates
				var serviceIntent = new Intent(ApplicationContext, typeof(GUIAndroidService.PeriodicTasksService));
				serviceIntent.SetAction(GUIAndroidService.PeriodicTasksService.ACTION_CURRENT_SEGMENT_CHANGED);
				StartService(serviceIntent);
				serviceIntent = new Intent(ApplicationContext, typeof(GUIAndroidService.PeriodicTasksService));
				serviceIntent.SetAction(GUIAndroidService.PeriodicTasksService.ACTION_CURRENT_GAME_CHANGED);
				StartService(serviceIntent);
			};
			// The helpdesk gets the device info string, or just "deviceId=" when the phone-state
			// permission is missing.
			HelpdeskManager.deviceId = GetDeviceId(this);
		}

		/// <summary>
		/// Returns the package version code, or -1 when the package cannot be found.
		/// </summary>
		public int GetVersionCode()
		{
			try
			{ return PackageManager.GetPackageInfo(PackageName, 0).VersionCode; }
			catch (PackageManager.NameNotFoundException ex)
			{
				Core.Logging.Error("Не удалось определить версию android-приложения", ex.Message);
			}
			return -1;
		}

		/// <summary>
		/// When VcheckWindows is true, the service gets ACTION_ONCE_APP_INSTALLED and a separate
		/// notifications check; otherwise it gets ACTION_CHECK_VERSION.
		/// </summary>
		void UpdateStatus(bool VcheckWindows)
		{
			var serviceIntent = new Intent(this.ApplicationContext, typeof(GUIAndroidService.PeriodicTasksService));
			if (VcheckWindows == true)
			{
				serviceIntent.SetAction(GUIAndroidService.PeriodicTasksService.ACTION_ONCE_APP_INSTALLED);
				// A sign-in begins the checks of the account's notifications.
				this.StartService(new Intent(this.ApplicationContext, typeof(GUIAndroidService.PeriodicTasksService)).SetAction(GUIAndroidService.PeriodicTasksService.ACTION_CHECK_NOTIFICATIONS));
			}
			else
			{
				serviceIntent.SetAction(GUIAndroidService.PeriodicTasksService.ACTION_CHECK_VERSION);
			}

			this.StartService(serviceIntent);
		}

		/// <summary>
		/// Copies the saved CUD value into BaseSource only when one exists, so the core keeps its
		/// own value on first run.
		/// </summary>
		void SetCud()
		{
			try
			{
				var gcud = SettingsManager.localSettings.GetString("kdsd", null);
				if (gcud != null)
					BaseSource.CUD = gcud;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Reads the master (CoreIPs) and slave (CoreSources) lists that OnSourcesSynchronized
		/// stores. Each list has its own try, so a failure in one still lets the other load.
		/// </summary>
		void RestoreCoreServers()
		{
			try
			{
				string[] svm = SettingsManager.localSettings.GetStringList("coreServersMasterValue", new List<string>()).ToArray<string>();
				List<CoreServer> sv = new List<CoreServer>();
				for (int i = 0; i < svm.Length; i++)
				{
					CoreServer server = CoreServer.FromJSON(JSON.Parse(svm[i]));
					if (server != null)
					{
						sv.Add(server);
					}
				}
				// CoreIPs is replaced only when at least one entry parsed; otherwise the core
				// keeps its current servers.
				if (sv.Count() > 0)
				{
					BaseSource.CoreIPs = sv.ToArray<CoreServer>();
				}
			}
			catch (Exception)
			{ }

			try
			{
				string[] sin = SettingsManager.localSettings.GetStringList("coreServersSlaveValue", new List<string>()).ToArray<string>();
				if (sin.Count() > 0)
				{
					BaseSource.CoreSources = sin;
				}
			}
			catch (Exception)
			{ }
		}

		/// <summary>
		/// Stores CoreSources as the slave list and each CoreIPs entry as JSON in the master list,
		/// then commits both in one write for RestoreCoreServers to read.
		/// </summary>
		void OnSourcesSynchronized(object sender, EventArgs e)
		{
			try
			{
				List<string> arr2 = new List<string>();
				for (int i = 0; i < BaseSource.CoreIPs.Length; i++)
				{
					arr2.Add(BaseSource.CoreIPs[i].ToJSON());
				}
				SettingsManager.localSettings.PutStringList("coreServersSlaveValue", BaseSource.CoreSources).PutStringList("coreServersMasterValue", arr2.ToArray<string>()).Commit();
			}
			catch (Exception)
			{ }
		}

		/// <summary>
		/// Avoids repeating the brand: manufacturer "Acme" with model "Acme X1" gives "Acme X1",
		/// with model "X1" gives "Acme X1".
		/// </summary>
		public string getDeviceName()
		{
			string manufacturer = Build.Manufacturer;
			string model = Build.Model;
			if (model.StartsWith(manufacturer))
			{
				return model;
			}
			return manufacturer + " " + model;
		}

		/// <summary>
		/// Builds a string such as
		/// "deviceId=&lt;uuid&gt;;androidVersion=…;deviceModel=…;screenWidthPixels:…;…;cpu=…;". If
		/// any step before the final format fails, it returns only "deviceId=".
		/// </summary>
		string getDeviceIdBySettings(Context context)
		{
			string deviceID = "", serial = "", systemInfo = "deviceId=";

			try
			{
				deviceID = string.Empty;
				serial = string.Empty;
				var manager = (TelephonyManager)ApplicationContext.GetSystemService(Context.TelephonyService);
				if (manager != null)
				{
					if (!string.IsNullOrEmpty(manager.DeviceId))
						deviceID = manager.DeviceId;
					if (!string.IsNullOrEmpty(manager.SimSerialNumber))
						serial = manager.SimSerialNumber;
				}
				string androidID = Settings.Secure.GetString(ApplicationContext.ContentResolver, Settings.Secure.AndroidId);

				// The UUID's high 64 bits come from the Android ID's hash, and its low bits from
				// the device ID hash shifted up 32 bits ORed with the SIM serial hash; missing IDs
				// hash as empty strings.
				UUID deviceUuid = new UUID(androidID.GetHashCode(), ((long)deviceID.GetHashCode() << 32) | serial.GetHashCode());
				string uuid = ((UUID)deviceUuid).ToString();

				string resolution = "";
				// A failed display lookup only leaves the resolution fields out of the string.
				try
				{
					DisplayMetrics displayMetrics = context.Resources.DisplayMetrics;
					resolution = $"screenWidthPixels:{displayMetrics.WidthPixels};screenHeightPixels:{displayMetrics.HeightPixels};screenDensity:{(int)displayMetrics.DensityDpi};";
				}
				catch (Exception ex)
				{
					System.Console.Error.WriteLine(ex.Message);
				}
				systemInfo = $"deviceId={uuid};androidVersion={Build.VERSION.Release};deviceModel={getDeviceName()};{resolution}cpu={Build.CpuAbi};";

			}

			catch (Exception ex)
			{
				System.Console.Error.WriteLine(ex.Message);
			}
			return systemInfo;
		}

		/// <summary>
		/// Device details are collected only when READ_PHONE_STATE is granted; otherwise, or on
		/// error, the bare "deviceId=" prefix is returned.
		/// </summary>
		public string GetDeviceId(Context context)
		{
			var devId = "deviceId=";
			try
			{
				if (ContextCompat.CheckSelfPermission(context, Android.Manifest.Permission.ReadPhoneState) == Permission.Granted)
				{
					return getDeviceIdBySettings(context);
				}
			}
			catch (Exception ex)
			{
				System.Console.Error.WriteLine(ex.Message);
			}
			return devId;
		}

		public static UpdateSource.AppType AppType
		{
			get
			{
				return UpdateSource.AppType.AndroidCUPIS;
			}
		}
	}
}
