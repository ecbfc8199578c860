/*
 * Runs the app's background jobs inside one Android IntentService: settings refresh, account info
 * refresh, version checks, notification fetches, source checks, token renewal and update download.
 * Each job is started by an intent action and guarded by its own static cancellation source, so
 * only one copy of a job runs at a time. After finishing, a job arms a one-shot AlarmManager alarm
 * that sends the same action back to this service, which keeps each job repeating. Paired cancel
 * actions, and the exit and logout actions, cancel the running job's source and remove the pending
 * alarm. Results go to screens through in-app local broadcasts, or become system notifications
 * when no receiver takes the broadcast.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Core;
using Core.BL.Managers;
using Core.DL;
using Java.IO;
using Java.Net;
using Core.Utils;
using GUIAndroid;
using GUIAndroid.Screens;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Preferences;

namespace GUIAndroidService
{
	/// <summary>
	/// The intents built in this class name the service class directly, so they reach it whether or
	/// not they match this filter.
	/// </summary>
	[Service, IntentFilter(new string[] { "com.beltetra.full.periodic" })]
	public class PeriodicTasksService : IntentService
	{
		// File name of the downloaded package; GetUpdateFilename places it in the root of external
		// storage.
		public const string APK_FILENAME = "appupdate.apk";


		// Each job has a start action and a cancel action. Start actions are also the actions of
		// the alarm intents, so an alarm firing and an explicit start take the same path.
		public const string ACTION_UPDATE_GENERAL_SETTINGS = "com.beltetra.full.periodic.action.UPDATE_SETTINGS";
		public const string ACTION_CANCEL_UPDATE_GENERAL_SETTINGS = "com.beltetra.full.periodic.action.CANCEL_UPDATE_SETTINGS";

        public const string ACTION_UPDATE_ACCOUNT_INFO = "com.beltetra.full.periodic.action.UPDATE_ACCOUNT_INFO";
        public const string ACTION_CANCEL_UPDATE_ACCOUNT_INFO = "com.beltetra.full.periodic.action.CANCEL_UPDATE_ACCOUNT_INFO";

        public const string ACTION_CHECK_VERSION = "com.beltetra.full.periodic.action.CHECK_VERSION";
		public const string ACTION_CANCEL_CHECK_VERSION = "com.beltetra.full.periodic.action.CANCEL_CHECK_VERSION";

		// Broadcast actions the service sends to screens, as opposed to the request actions above
		// it that the service receives.
		public const string ACTION_CHECK_VERSION_COMPLETED = "com.beltetra.full.periodic.action.CHECK_VERSION_COMPLETED";

		public const string ACTION_DOWNLOAD_NEW_VERSION = "com.beltetra.full.periodic.action.DOWNLOAD_NEW_VERSION";

		public const string ACTION_NEW_VERSION_DOWNLOADING = "com.beltetra.full.periodic.action.NEW_VERSION_DOWNLOADING";

		public const string ACTION_CANCEL_NEW_VERSION_DOWNLOAD = "com.beltetra.full.periodic.action.CANCEL_NEW_VERSION_DOWNLOAD";

		public const string ACTION_DOWNLOADING_STATE_CHANGED = "com.beltetra.full.periodic.action.DOWNLOADING_STATE_CHANGED";

		public const string ACTION_INSTALL_UPDATE = "com.beltetra.full.periodic.action.INSTALL_UPDATE";

		public const string ACTION_CHECK_NOTIFICATIONS = "com.beltetra.full.periodic.action.CHECK_NOTIFICATIONS";

		public const string ACTION_CANCEL_CHECK_NOTIFICATIONS = "com.beltetra.full.periodic.action.CANCEL_CHECK_NOTIFICATIONS";

		public const string ACTION_RENEW_TOKEN = "com.beltetra.full.periodic.action.RENEW_TOKEN";

		public const string ACTION_CANCEL_RENEW_TOKEN = "com.beltetra.full.periodic.action.CANCEL_RENEW_TOKEN";

		public const string ACTION_CHECK_SOURCES = "com.beltetra.full.periodic.action.CHECK_SOURCES";

		public const string ACTION_CANCEL_CHECK_SOURCES = "com.beltetra.full.periodic.action.CANCEL_CHECK_SOURCES";

		public const string ACTION_EXIT = "com.beltetra.full.periodic.action.EXIT";

		public const string ACTION_LOGOUT = "com.beltetra.full.periodic.action.LOGOUT";

		public const string ACTION_PAYPASS_WARNING = "com.beltetra.full.periodic.action.PAYPASS_WARNING";

		public const string ACTION_APP_STARTED = "com.beltetra.full.periodic.action.APP_STARTED";

		public const string ACTION_ONCE_APP_INSTALLED = "com.beltetra.full.periodic.action.ONCE_APP_INSTALLED";

		public const string ACTION_CURRENT_SEGMENT_CHANGED = "com.beltetra.full.periodic.action.CURRENT_SEGMENT_CHANGED";

		public const string ACTION_CURRENT_GAME_CHANGED = "com.beltetra.full.periodic.action.CURRENT_GAME_CHANGED";

		public const string ACTION_SKIPPED_UPDATE = "com.beltetra.full.periodic.action.SKIPPED_UPDATE";

		public const string ACTION_NOTIFICATION_CLICK = "com.beltetra.full.periodic.action.NOTIFICATION_CLICK";


		// Request codes for the alarm PendingIntents, one per job. A cancel looks an alarm up with
		// the same code and action that its schedule method used, so each pair must keep these in
		// step.
		protected const int REQUEST_UPDATE_SETTINGS_ID = 1;
		protected const int REQUEST_CHECK_VERSION_ID = 2;
		protected const int REQUEST_CHECK_NOTIFICATIONS_ID = 3;
		protected const int REQUEST_TOKEN_RENEW_ID = 4;
		protected const int REQUEST_CHECK_SOURCES_ID = 5;
        protected const int REQUEST_UPDATE_ACCOUNT_INFO_ID = 6;

        // Notification ids. Notify with an id already on screen replaces that notification, so
        // update and paypass warnings replace their own kind but not each other.
        public const int NOTIFICATION_UPDATE_ID = 1;
		public const int NOTIFICATION_PAYPASS_WARNING_ID = 2;

		public const string EXTRA_LOGIN = "LOGIN";
		public const string EXTRA_PASSWORD = "PASSWORD";
		public const string EXTRA_TOKEN = "TOKEN";
		public const string EXTRA_DEVICE_ID = "DEVICE_ID";
		public const string EXTRA_PREV_DELAY = "PREV_DELAY";
		public const string EXTRA_VERSION_CHECK_RESULT = "VERSION_CHECK_RESULT";
		public const string EXTRA_VERSION_CHECK_COMPLETED = "VERSION_CHECK_COMPLETED";
		// Keys for download progress broadcasts, in bytes as reported by UpdateManager.
		public const string EXTRA_VERSION_TOTAL_SIZE = "TOTAL";
		public const string EXTRA_VERSION_COMPLETED_SIZE = "COMPLETED";
		public const string EXTRA_STATE = "STATE";
		public const string EXTRA_MESSAGE = "MESSAGE";
		// Keys in SettingsManager.localSettings written by SaveUpdateInfo. DownloadNewVersion
		// reads the URL list back from the same store.
		public const string EXTRA_LATEST_VERSION_URLS = "VERSION_URLS";
		public const string EXTRA_LATEST_VERSION_NUMBER = "LATEST_VERSION";
		public const string EXTRA_MINIMAL_VERSION_NUMBER = "MINIMAL_VERSION";
		public const string EXTRA_PREVIOUS_UPDATES_CHECK_TIMESTAMP = "UPDATES_CHECK_TIMESTAMP";
		public const string EXTRA_UPDATE_VERSION = "UPDATE_VERSION";
		public const string EXTRA_UPDATE_URL = "UPDATE_URL";
		public const string EXTRA_UPDATE_NOTES = "UPDATE_NOTES";

		// Credentials and token for renewal. These are instance fields, so each renewal intent
		// carries them as extras and OnHandleIntent restores them before RenewToken runs.
		private string login;
		private string password;
		private string token;
		private string deviceId;

		// One source per job, static so every service instance shares them. A non-null value means
		// the job is running; the cancel methods cancel it and set it to null.
		protected static CancellationTokenSource updateGeneralSettingsCts;
        protected static CancellationTokenSource updateAccountInfoCts;
        protected static CancellationTokenSource checkVersionCts;
		protected static CancellationTokenSource checkNotificationsCts;
		protected static CancellationTokenSource renewTokenCts;
		protected static CancellationTokenSource checkSourcesCts;
		protected static CancellationTokenSource downloadNewVersionCts;

		// Milliseconds until the next token renewal. RenewToken changes it, and it never goes
		// below 60000 when scheduled.
		private long tokenExpireDelay = 60000;

		private LocalBroadcastManager localBroadcastManager;
		// Time of the last progress broadcast, used to space progress broadcasts at least 500 ms
		// apart.
		private DateTime prevDownloadingProgressTimestamp = DateTime.UtcNow;

		public PeriodicTasksService() : base("GUIAndroidService.PeriodicTasksService")
		{
			// A local broadcast manager on the application context keeps progress and result
			// broadcasts inside this app.
			localBroadcastManager = LocalBroadcastManager.GetInstance(global::Android.App.Application.Context);
		}

		// Every received intent passes through the chain of action checks below, and at most one
		// branch matches a given action. Any exception from a job ends handling of that intent
		// with no report.
		protected override async void OnHandleIntent(Intent intent)
		{
			try
			{
				// The app's start begins the periodic jobs; a change of segment reloads its settings.
				if (intent.Action == ACTION_APP_STARTED)
				{
					// Each action is queued as its own intent, so the four jobs run one after
					// another on the service's worker. Account info and token renewal are not
					// among them.
					foreach (var action in new[] { ACTION_UPDATE_GENERAL_SETTINGS, ACTION_CHECK_VERSION, ACTION_CHECK_SOURCES, ACTION_CHECK_NOTIFICATIONS })
						StartService(new Intent(this, typeof(PeriodicTasksService)).SetAction(action));
				}

				if (intent.Action == ACTION_CURRENT_SEGMENT_CHANGED)
					StartService(new Intent(this, typeof(PeriodicTasksService)).SetAction(ACTION_UPDATE_GENERAL_SETTINGS));

				// A start request is ignored while the previous run of the same job still holds
				// its source.
				if (intent.Action == ACTION_UPDATE_GENERAL_SETTINGS && updateGeneralSettingsCts == null)
				{
					updateGeneralSettingsCts = new CancellationTokenSource();
					await UpdateGeneralSettings(updateGeneralSettingsCts.Token);
					updateGeneralSettingsCts = null;
				}

				if (intent.Action == ACTION_CANCEL_UPDATE_GENERAL_SETTINGS) CancelScheduleNextGeneralSettingsUpdate();

				if (intent.Action == ACTION_UPDATE_ACCOUNT_INFO && updateAccountInfoCts == null)
				{
					updateAccountInfoCts = new CancellationTokenSource();
					await UpdateAccountInfo(updateAccountInfoCts.Token);
					updateAccountInfoCts = null;
				}

				if (intent.Action == ACTION_CANCEL_UPDATE_ACCOUNT_INFO) CancelNextAccountInfoUpdate();

				if (intent.Action == ACTION_CHECK_VERSION && checkVersionCts == null)
				{
					checkVersionCts = new CancellationTokenSource();
					await CheckVersion(checkVersionCts.Token);
					checkVersionCts = null;
				}

				if (intent.Action == ACTION_CANCEL_CHECK_VERSION) CancelNextVersionCheck();

				if (intent.Action == ACTION_CHECK_SOURCES && checkSourcesCts == null)
				{
					checkSourcesCts = new CancellationTokenSource();
					await CheckSources(checkSourcesCts.Token);
					checkSourcesCts = null;
				}

				if (intent.Action == ACTION_CANCEL_CHECK_SOURCES) CancelNextCheckSources();

				if (intent.Action == ACTION_CHECK_NOTIFICATIONS && checkNotificationsCts == null)
				{
					checkNotificationsCts = new CancellationTokenSource();
					await CheckNotifications(checkNotificationsCts.Token);
					checkNotificationsCts = null;
				}

				if (intent.Action == ACTION_CANCEL_CHECK_NOTIFICATIONS) CancelNextNotificationsCheck();

				if (intent.Action == ACTION_RENEW_TOKEN && renewTokenCts == null)
				{
					// This block has its own catch so the source is cleared even if renewal
					// throws; otherwise later renewal requests would be ignored.
					renewTokenCts = new CancellationTokenSource();

					try
					{
						login = intent.GetStringExtra(EXTRA_LOGIN);
						password = intent.GetStringExtra(EXTRA_PASSWORD);
						token = intent.GetStringExtra(EXTRA_TOKEN);
						deviceId = intent.GetStringExtra(EXTRA_DEVICE_ID);

						// A device id missing from the intent is read from the application
						// instead.
						if (string.IsNullOrEmpty(deviceId))
						{
							deviceId = (Application as GuiApp).GetDeviceId(this);
						}

						// The previous delay comes from the alarm intent built by
						// ScheduleNextRenewToken, with one minute as the default for the first
						// call.
						tokenExpireDelay = intent.GetLongExtra(EXTRA_PREV_DELAY, 60000);
						await RenewToken(renewTokenCts.Token);
						renewTokenCts = null;
					}
					catch (System.Exception)
					{
						renewTokenCts = null;
					}
				}

				if (intent.Action == ACTION_CANCEL_RENEW_TOKEN) CancelNextRenewToken();

				// Exit stops all six periodic chains. A download in progress is stopped only by
				// its own cancel action.
				if (intent.Action == ACTION_EXIT)
				{
					CancelScheduleNextGeneralSettingsUpdate();
					CancelNextVersionCheck();
					CancelNextNotificationsCheck();
					CancelNextRenewToken();
					CancelNextAccountInfoUpdate();
					CancelNextCheckSources();
				}

				// Logout stops only the jobs tied to the signed-in user; settings, version and
				// source checks keep running.
				if (intent.Action == ACTION_LOGOUT)
				{
					CancelNextNotificationsCheck();
					CancelNextRenewToken();
					CancelNextAccountInfoUpdate();
				}

				if (intent.Action == ACTION_DOWNLOAD_NEW_VERSION && downloadNewVersionCts == null)
				{
					downloadNewVersionCts = new CancellationTokenSource();
					await DownloadNewVersion(downloadNewVersionCts.Token);
					downloadNewVersionCts = null;
				}

				if (intent.Action == ACTION_CANCEL_NEW_VERSION_DOWNLOAD) CancelNewVersionDownloading();
			}
			catch (System.Exception)
			{
			}
		}

		// Builds the target path for the downloaded package by joining the external storage root
		// and APK_FILENAME with a slash.
		public static string GetUpdateFilename()
		{
			var pathToDownload = string.Format("{0}/{1}", global::Android.OS.Environment.ExternalStorageDirectory.Path, APK_FILENAME);

			return pathToDownload;
		}

		// Downloads the update from the URLs stored by the last version check. If none are stored,
		// the list is empty. Handlers on UpdateManager's static events forward progress and state
		// as broadcasts while the download runs, then are detached.
		protected async Task DownloadNewVersion(CancellationToken token)
		{
			var urls = SettingsManager.localSettings.GetStringList(EXTRA_LATEST_VERSION_URLS, new List<string>()).ToArray();

			UpdateManager.DownloadProgressChanged += OnDownloadProgressChanged;
			UpdateManager.StateChanged += OnUpdaterStateChanged;

			await UpdateManager.DownloadUpdateTaskAsync(urls, GetUpdateFilename(), token);

			UpdateManager.DownloadProgressChanged -= OnDownloadProgressChanged;
			UpdateManager.StateChanged -= OnUpdaterStateChanged;
		}

		// Throttles progress broadcasts. A partial update is sent only when more than 500 ms have
		// passed since the last one, and the final update, where completed equals total, is always
		// sent. Example: callbacks at 0, 300 and 600 ms after a broadcast send only the one at 600
		// ms.
		protected void OnDownloadProgressChanged(long total, long completed)
		{
			if (total != completed)
			{
				// The difference is negative here, so its absolute value is compared.
				var diff = prevDownloadingProgressTimestamp - DateTime.UtcNow;
				if (Math.Abs(diff.TotalMilliseconds) > 500)
				{
					var intent = new Intent(ACTION_NEW_VERSION_DOWNLOADING);
					intent.PutExtra(EXTRA_VERSION_COMPLETED_SIZE, completed);
					intent.PutExtra(EXTRA_VERSION_TOTAL_SIZE, total);

					localBroadcastManager.SendBroadcast(intent);

					prevDownloadingProgressTimestamp = DateTime.UtcNow;
				}
			}
			else
			{
				var intent = new Intent(ACTION_NEW_VERSION_DOWNLOADING);
				intent.PutExtra(EXTRA_VERSION_COMPLETED_SIZE, completed);
				intent.PutExtra(EXTRA_VERSION_TOTAL_SIZE, total);

				localBroadcastManager.SendBroadcast(intent);

				prevDownloadingProgressTimestamp = DateTime.UtcNow;
			}
		}

		// Forwards each downloader state change as an int extra, with its message, so screens can
		// show the download's state.
		protected void OnUpdaterStateChanged(UpdateManager.UpdateDownloader.StateEnum state, string Message)
		{
			var intent = new Intent(ACTION_DOWNLOADING_STATE_CHANGED);
			intent.PutExtra(EXTRA_STATE, (int) state);
			intent.PutExtra(EXTRA_MESSAGE, Message);

			localBroadcastManager.SendBroadcast(intent);
		}

		// Cancels the token passed to DownloadUpdateTaskAsync. There is no alarm to remove because
		// downloads are not periodic.
		protected void CancelNewVersionDownloading()
		{
			if(downloadNewVersionCts != null)
			{
				downloadNewVersionCts.Cancel();
				downloadNewVersionCts = null;
			}
		}

		// Cancels the running account info job, then removes its pending alarm. NoCreate returns
		// null when no matching alarm intent exists, so nothing is cancelled in that case.
		protected void CancelNextAccountInfoUpdate()
		{
			if (updateAccountInfoCts != null)
			{
				updateAccountInfoCts.Cancel();
				updateAccountInfoCts = null;
			}

			var intent = new Intent(this, typeof(PeriodicTasksService));
			intent.SetAction(ACTION_UPDATE_ACCOUNT_INFO);
			PendingIntent pendingIntent = PendingIntent.GetService(this.ApplicationContext, REQUEST_UPDATE_ACCOUNT_INFO_ID, intent, PendingIntentFlags.NoCreate);
			if (pendingIntent != null)
			{
				AlarmManager manager = AlarmManager.FromContext(this.ApplicationContext);
				manager.Cancel(pendingIntent);
			}
		}

		// Same pattern as the other cancel methods. The lookup must use the same request code and
		// action as ScheduleNextGeneralSettingsUpdate, because PendingIntent matching compares
		// action and component but not extras.
		protected void CancelScheduleNextGeneralSettingsUpdate()
		{
			if (updateGeneralSettingsCts != null)
			{
				updateGeneralSettingsCts.Cancel();
				updateGeneralSettingsCts = null;
			}

			var intent = new Intent(this, typeof(PeriodicTasksService));
			intent.SetAction(ACTION_UPDATE_GENERAL_SETTINGS);
			PendingIntent pendingIntent = PendingIntent.GetService(this.ApplicationContext, REQUEST_UPDATE_SETTINGS_ID, intent, PendingIntentFlags.NoCreate);
			if (pendingIntent != null)
			{
				AlarmManager manager = AlarmManager.FromContext(this.ApplicationContext);
				manager.Cancel(pendingIntent);
			}
		}

		// Replaces any pending settings alarm with a new one-shot alarm. This also cancels and
		// clears the current job's source, which is called only when that job is finishing.
		protected void ScheduleNextGeneralSettingsUpdate()
		{
			CancelScheduleNextGeneralSettingsUpdate();

			var intent = new Intent(this, typeof(PeriodicTasksService));
			intent.SetAction(ACTION_UPDATE_GENERAL_SETTINGS);
			PendingIntent pendingIntent = PendingIntent.GetService(this.ApplicationContext, REQUEST_UPDATE_SETTINGS_ID, intent, PendingIntentFlags.UpdateCurrent);
			AlarmManager manager = AlarmManager.FromContext(this.ApplicationContext);

			// The delay is in milliseconds, because the alarm is set on the elapsed-realtime
			// clock, which counts from boot and is not affected by wall-clock changes.
			var delay = SettingsManager.UpdateSettingsInterval;
			long triggerAtTime = SystemClock.ElapsedRealtime() + delay;
			manager.Set(AlarmType.ElapsedRealtime, triggerAtTime, pendingIntent);
		}

		// Account info counterpart of ScheduleNextGeneralSettingsUpdate, using
		// SettingsManager.UpdateAccountInfoInterval as the delay.
		protected void ScheduleNextAccountInfoUpdate()
		{
			CancelNextAccountInfoUpdate();

			var intent = new Intent(this, typeof(PeriodicTasksService));
			intent.SetAction(ACTION_UPDATE_ACCOUNT_INFO);
			PendingIntent pendingIntent = PendingIntent.GetService(this.ApplicationContext, REQUEST_UPDATE_ACCOUNT_INFO_ID, intent, PendingIntentFlags.UpdateCurrent);
			AlarmManager manager = AlarmManager.FromContext(this.ApplicationContext);

			var delay = SettingsManager.UpdateAccountInfoInterval;
			long triggerAtTime = SystemClock.ElapsedRealtime() + delay;
			manager.Set(AlarmType.ElapsedRealtime, triggerAtTime, pendingIntent);
		}
		
		// Fetches settings only when the cached update time is older than twice the update
		// interval, but reschedules either way unless cancelled. Example: with a 10-minute
		// interval, an update cached 15 minutes ago is skipped and one cached 25 minutes ago is
		// fetched.
		protected async Task UpdateGeneralSettings(CancellationToken token)
		{
			SettingsManager.GeneralSettings result = null;

			var sharedPref = PreferenceManager.GetDefaultSharedPreferences(this);
			var isUpdateNeeded = true;
			try
			{
				// When no timestamp is stored, the default 0 is converted instead. If the check
				// throws, isUpdateNeeded stays true and settings are fetched.
				isUpdateNeeded = Math.Abs((DateTime.UtcNow - Utils.ConvertFromUnixTimestamp(sharedPref.GetLong(SettingsManager.CACHE_PREV_UPDATE_TIMESTAMP, 0), 0)).TotalMilliseconds)
							 > (2 * SettingsManager.UpdateSettingsInterval);
			}
			catch (System.Exception) { }

			// The current settings' modify date is sent with the request.
			if (isUpdateNeeded)
				result = await SettingsManager.GetUserSettingsTaskAsync(token, SettingsManager.CurrentUserSettings.ModifyDate);

			// A cancelled run neither applies the result nor schedules the next update, which ends
			// the chain.
			if (!token.IsCancellationRequested)
			{
				if (isUpdateNeeded)
					SettingsManager.UpdateGeneralSettings(result);
				ScheduleNextGeneralSettingsUpdate();
			}
		}

		// Reads the same cached timestamp key as UpdateGeneralSettings but compares it with twice
		// the account info interval. Only a fetch is followed by the paypass check.
		protected async Task UpdateAccountInfo(CancellationToken token)
		{
			var sharedPref = PreferenceManager.GetDefaultSharedPreferences(this);
			var isUpdateNeeded = true;
			try
			{
				var updateAccountInfoInterval = SettingsManager.UpdateAccountInfoInterval;
				isUpdateNeeded = Math.Abs((DateTime.UtcNow - Utils.ConvertFromUnixTimestamp(sharedPref.GetLong(SettingsManager.CACHE_PREV_UPDATE_TIMESTAMP, 0), 0)).TotalMilliseconds) > (2 * updateAccountInfoInterval);
			}
			catch (System.Exception) { }

			if (isUpdateNeeded)
			{
				await AuthorizationManager.GetAccountInfoTaskAsync(token, LanguageMapper.CurrentLanguage, false);
				ShowNotificationIfNeeded();
			}

			if (!token.IsCancellationRequested)
			{
				ScheduleNextAccountInfoUpdate();
			}

		}

		// Warns about a paypass reset only when the status is ResetCompleted or ResetPending and
		// either the reset date or the status differs from the cached values. A cached status that
		// fails to parse leaves previousStatus at NA, which counts as a change.
		protected void ShowNotificationIfNeeded()
		{
			var showNotification = false;

			if (AuthorizationManager.accountInfo.Paypass.Status == AuthorizationManager.PaypassStatus.ResetCompleted
				|| AuthorizationManager.accountInfo.Paypass.Status == AuthorizationManager.PaypassStatus.ResetPending)
			{
				DateTime resetDate = DateTime.MinValue;
				AuthorizationManager.PaypassStatus previousStatus = AuthorizationManager.PaypassStatus.NA;
				try
				{
					resetDate = Utils.ConvertFromUnixTimestamp(SettingsManager.localSettings.GetLong(AuthorizationManager.PaypostStatusCached.PaypassStatusResetDateCached, 0), 0);
					Enum.TryParse(SettingsManager.localSettings.GetString(AuthorizationManager.PaypostStatusCached.PaypassStatusCached, ""), out previousStatus);
				}
				catch (System.Exception) { }

				if (resetDate != AuthorizationManager.accountInfo.Paypass.ResetDate || previousStatus != AuthorizationManager.accountInfo.Paypass.Status)
					showNotification = true;
			}

			if (showNotification)
			{
				Intent notifyIntent = new Intent(PeriodicTasksService.ACTION_PAYPASS_WARNING);
				// SendBroadcast returns false when no receiver is registered, meaning no screen is
				// listening. Only then is a system notification posted, and tapping it opens
				// MainScreen in a new task.
				if (!this.localBroadcastManager.SendBroadcast(notifyIntent))
				{
					Intent intent = new Intent(this.ApplicationContext, typeof(MainScreen));
					intent.AddFlags(ActivityFlags.ClearTask).AddFlags(ActivityFlags.NewTask);
					intent.SetAction(typeof(MainScreen).FullName);
					global::Android.App.PendingIntent pendingIntent = global::Android.App.PendingIntent.GetActivity(this.ApplicationContext, 0, intent, PendingIntentFlags.CancelCurrent);

					NotificationManager notificationManager = this.GetSystemService(Context.NotificationService) as NotificationManager;
					Notification notification = new NotificationCompat.Builder(this)
						.SetContentIntent(pendingIntent)
						.SetSmallIcon(Resource.Drawable.bc_small_icon)
						.SetAutoCancel(true)
						.SetContentTitle(GetString(Resource.String.application_title))
						.SetContentText(AuthorizationManager.accountInfo.Paypass.Message)
						.Build();

					notificationManager.Notify(NOTIFICATION_PAYPASS_WARNING_ID, notification);
				}
			}
		}

		// Queries the update server. Returns early on an error result, but the finally block still
		// schedules the next check and broadcasts completion. isUpdateAvailable becomes true
		// whenever the call succeeds, whatever availability it reports.
		private async Task CheckVersion(CancellationToken token)
		{
			long latestVersion = 1000000L;

			var isUpdateAvailable = false;
			Core.BL.Managers.UpdateManager.UpdateAvailabilityEnum updateAvailability = Core.BL.Managers.UpdateManager.UpdateAvailabilityEnum.None;

			try
			{
				var result = await UpdateManager.GetUpdateInfoTaskAsync(token, GuiApp.AppType, LanguageMapper.CurrentLanguage);

				if (result.Error == null)
				{
					updateAvailability = result.UpdateAvailability;
                    isUpdateAvailable = true;
				}
				else return;

				// Version info is saved only when some update is available. The server's minimal
				// and actual versions arrive as strings and are parsed into longs.
				if (updateAvailability != Core.BL.Managers.UpdateManager.UpdateAvailabilityEnum.None)
				{
					long minVersion = 999999;
					long.TryParse(result.Minimal, out minVersion);
					long.TryParse(result.Actual, out latestVersion);
					SaveUpdateInfo(result.Urls, latestVersion, minVersion);
				}
			}
			finally
			{
				// The next check is scheduled even after an error or exception, unless the job was
				// cancelled.
				if (!token.IsCancellationRequested)
					ScheduleNextVersionCheck();

				Intent intent = new Intent(ACTION_CHECK_VERSION_COMPLETED);
				// A broadcast with no extras means no update information.
				if (updateAvailability != Core.BL.Managers.UpdateManager.UpdateAvailabilityEnum.None)
				{
					intent.PutExtra(EXTRA_VERSION_CHECK_RESULT, (int) updateAvailability);
					intent.PutExtra(EXTRA_VERSION_CHECK_COMPLETED, isUpdateAvailable);
				}

				if (!localBroadcastManager.SendBroadcast(intent))
				{
					// With no screen listening, an available update becomes a notification with
					// three ways out. Tapping opens MainScreen with the update flag set. The
					// install action opens it with the flag cleared. The cancel action is built by
					// NotificationActivity.GetDismissIntent.
					if (updateAvailability != Core.BL.Managers.UpdateManager.UpdateAvailabilityEnum.None)
					{
						var isMajorUpdate = updateAvailability == Core.BL.Managers.UpdateManager.UpdateAvailabilityEnum.Major;
						Intent notifyIntent = new Intent(this.ApplicationContext, typeof(MainScreen));
						notifyIntent.AddFlags(ActivityFlags.ClearTask).AddFlags(ActivityFlags.NewTask);
						notifyIntent.SetAction(typeof(MainScreen).FullName);
						// This extra carries whether the update is Major, stored under the
						// minimal-version key.
						notifyIntent.PutExtra(EXTRA_MINIMAL_VERSION_NUMBER, isMajorUpdate);
						notifyIntent.PutExtra(GuiApp.RUN_UPDATE_SERVICE, true);
						global::Android.App.PendingIntent pendingIntent = global::Android.App.PendingIntent.GetActivity(this.ApplicationContext, 0, notifyIntent, PendingIntentFlags.CancelCurrent);

						Intent installIntent = new Intent(this.ApplicationContext, typeof(MainScreen));
						installIntent.AddFlags(ActivityFlags.ClearTask).AddFlags(ActivityFlags.NewTask);
						installIntent.SetAction(typeof(MainScreen).FullName);
						installIntent.PutExtra(GuiApp.RUN_UPDATE_SERVICE, false);
						// Request code 1 keeps this PendingIntent apart from the one with code 0.
						// Both target the same activity and action, and differ only in extras,
						// which PendingIntent matching ignores, so with one code CancelCurrent
						// would replace the first.
						global::Android.App.PendingIntent installPendingIntent = global::Android.App.PendingIntent.GetActivity(this.ApplicationContext, 1, installIntent, PendingIntentFlags.CancelCurrent);

						Notification notification = new NotificationCompat.Builder(this)
							.SetContentIntent(pendingIntent)
							.SetSmallIcon(Resource.Drawable.bc_small_icon)
							.SetAutoCancel(true)
								.AddAction(Resource.Drawable.notification_close_icon, this.GetString(Resource.String.notification_cancel), NotificationActivity.GetDismissIntent(NOTIFICATION_UPDATE_ID,ApplicationContext ))
								.AddAction(Resource.Drawable.notification_install_icon, this.GetString(Resource.String.notification_install), installPendingIntent)
								.SetContentTitle(GetString(Resource.String.application_title))
								.SetContentText(updateAvailability == Core.BL.Managers.UpdateManager.UpdateAvailabilityEnum.Minor ? string.Format(GetString(Resource.String.notification_update_available_msg), latestVersion) : string.Format(GetString(Resource.String.notification_update_available_msg_2), latestVersion))
							.Build();

						NotificationManager notificationManager = this.GetSystemService(Context.NotificationService) as NotificationManager;
						notificationManager.Notify(NOTIFICATION_UPDATE_ID, notification);
					}
				}
			}
		}

		// Saves the check time, the versions and the download URLs in one chained commit, so
		// DownloadNewVersion reads the URLs from the latest successful check.
		private void SaveUpdateInfo(List<string> urls, long latestVersion, long minVersion)
		{
			SettingsManager.localSettings.PutValue(EXTRA_PREVIOUS_UPDATES_CHECK_TIMESTAMP, Utils.ConvertToUnixTimestamp(DateTime.UtcNow, 0)).PutValue(EXTRA_LATEST_VERSION_NUMBER, latestVersion).PutValue(EXTRA_MINIMAL_VERSION_NUMBER, minVersion).PutStringList(EXTRA_LATEST_VERSION_URLS, urls).Commit();
		}

		protected void ScheduleNextVersionCheck()
		{
			CancelNextVersionCheck();

			var intent = new Intent(this, typeof(PeriodicTasksService));
			intent.SetAction(ACTION_CHECK_VERSION);
			PendingIntent pendingIntent = PendingIntent.GetService(this.ApplicationContext, REQUEST_CHECK_VERSION_ID, intent, PendingIntentFlags.UpdateCurrent);
			AlarmManager manager = AlarmManager.FromContext(this.ApplicationContext);
			// 28800000 ms is 8 hours between version checks.
			long triggerAtTime = SystemClock.ElapsedRealtime() + 28800000L;
			manager.Set(AlarmType.ElapsedRealtime, triggerAtTime, pendingIntent);
		}

		protected void CancelNextVersionCheck()
		{
			if (checkVersionCts != null)
			{
				checkVersionCts.Cancel();
				checkVersionCts = null;
			}

			var intent = new Intent(this, typeof(PeriodicTasksService));
			intent.SetAction(ACTION_CHECK_VERSION);
			PendingIntent pendingIntent = PendingIntent.GetService(this.ApplicationContext, REQUEST_CHECK_VERSION_ID, intent, PendingIntentFlags.NoCreate);
			if (pendingIntent != null)
			{
				AlarmManager manager = AlarmManager.FromContext(this.ApplicationContext);
				manager.Cancel(pendingIntent);
			}
		}

		// The fetch is called with CancellationToken.None, so cancelling this job does not stop a
		// fetch in progress. The job's token only decides whether the next check is scheduled.
		protected async Task CheckNotifications(CancellationToken token)
		{
			await NotificationsManager.GetNotificationsTaskAsync(CancellationToken.None, LanguageMapper.CurrentLanguage);

			if (!token.IsCancellationRequested)
				ScheduleNextNotificationsCheck();
		}

		protected void ScheduleNextNotificationsCheck()
		{
			CancelNextNotificationsCheck();

			var intent = new Intent(this, typeof(PeriodicTasksService));
			intent.SetAction(ACTION_CHECK_NOTIFICATIONS);
			PendingIntent pendingIntent = PendingIntent.GetService(this.ApplicationContext, REQUEST_CHECK_NOTIFICATIONS_ID, intent, PendingIntentFlags.UpdateCurrent);
			AlarmManager manager = AlarmManager.FromContext(this.ApplicationContext);

			// 1800000 ms is 30 minutes between notification checks.
			long triggerAtTime = SystemClock.ElapsedRealtime() + 1800000L;
			manager.Set(AlarmType.ElapsedRealtime, triggerAtTime, pendingIntent);
		}

		protected void CancelNextNotificationsCheck()
		{
			if (checkNotificationsCts != null)
			{
				checkNotificationsCts.Cancel();
				checkNotificationsCts = null;
			}

			var intent = new Intent(this, typeof(PeriodicTasksService));
			intent.SetAction(ACTION_CHECK_NOTIFICATIONS);
			PendingIntent pendingIntent = PendingIntent.GetService(this.ApplicationContext, REQUEST_CHECK_NOTIFICATIONS_ID, intent, PendingIntentFlags.NoCreate);
			if (pendingIntent != null)
			{
				AlarmManager manager = AlarmManager.FromContext(this.ApplicationContext);
				manager.Cancel(pendingIntent);
			}
		}

		// Puts the credentials, current token and next delay into the alarm intent as extras,
		// because the instance that handles the alarm restores its fields from them. UpdateCurrent
		// writes the new extras into any existing matching PendingIntent.
		protected void ScheduleNextRenewToken(long nextDelay)
		{
			CancelNextRenewToken();

			var intent = new Intent(this, typeof(PeriodicTasksService));
			intent.SetAction(ACTION_RENEW_TOKEN);
			intent.PutExtra(EXTRA_LOGIN, login);
			intent.PutExtra(EXTRA_PASSWORD, password);
			intent.PutExtra(EXTRA_DEVICE_ID, deviceId);
			intent.PutExtra(EXTRA_PREV_DELAY, nextDelay);
			intent.PutExtra(EXTRA_TOKEN, this.token);
			PendingIntent pendIntent = PendingIntent.GetService(this.ApplicationContext, REQUEST_TOKEN_RENEW_ID, intent, PendingIntentFlags.UpdateCurrent);
			AlarmManager manager = AlarmManager.FromContext(this.ApplicationContext);

			var delay = System.Math.Max(nextDelay, 60000); // В любом случае, но не чаще, чем 1 раз в 1 минуту.

			long triggerAtTime = SystemClock.ElapsedRealtime() + delay;
			manager.Set(AlarmType.ElapsedRealtime, triggerAtTime, pendIntent);
		}

		// Removes the renewal alarm even though the lookup intent has no extras, because
		// PendingIntent matching ignores extras.
		protected void CancelNextRenewToken()
		{
			if (renewTokenCts != null)
			{
				renewTokenCts.Cancel();
				renewTokenCts = null;
			}

			var intent = new Intent(this, typeof(PeriodicTasksService));
			intent.SetAction(ACTION_RENEW_TOKEN);
			PendingIntent pendingIntent = PendingIntent.GetService(this.ApplicationContext, REQUEST_TOKEN_RENEW_ID, intent, PendingIntentFlags.NoCreate);
			if (pendingIntent != null)
			{
				AlarmManager manager = AlarmManager.FromContext(this.ApplicationContext);
				manager.Cancel(pendingIntent);
			}
		}

		// Renews the token and chooses the next delay. On success, the delay is half the remaining
		// lifetime. For codes 1 or 4, it logs in again with the stored credentials. For the
		// account error codes in the array, it stops without rescheduling, which ends the renewal
		// chain. For any other error, it halves the delay down to a one-minute floor and retries:
		// 240000, then 120000, then 60000, and 60000 after that.
		protected async Task RenewToken(CancellationToken token)
		{
			long[] accountErrors = { 2, 3, 700, 600 };

			var result = await AuthorizationManager.RenewTokenWithInfoTaskAsync(token, this.token, LanguageMapper.CurrentLanguage);
			if (token.IsCancellationRequested) return;

			if (result.Error == null)
			{
				Logging.Log("Token received : ", "***");

				tokenExpireDelay = GetExpireDelay();

				UpdateToken(AuthorizationManager.authToken.Value);
			}
			else
			{
				if (result.Error.ErrorType == CallError.ErrorTypes.API &&
					accountErrors.Contains(result.Error.Code))
				{
					return;
				}
				else if (result.Error.ErrorType == CallError.ErrorTypes.API && (result.Error.Code == 1 || result.Error.Code == 4))
				{
					// If logging in again fails, tokenExpireDelay keeps its old value and renewal
					// is still rescheduled.
					var gettingTokenResult = await GetTokenAsync(token);
					if (token.IsCancellationRequested) return;
					if (gettingTokenResult)
					{
						Logging.Log("Token was renewed : ", "***");

						UpdateToken(AuthorizationManager.authToken.Value);

						tokenExpireDelay = GetExpireDelay();
					}
				}
				else
					tokenExpireDelay = System.Math.Max(tokenExpireDelay / 2, 60000);
			}

			if (!token.IsCancellationRequested) ScheduleNextRenewToken(tokenExpireDelay);
		}

		// Logs in with the stored login and password and the application's device id, not the
		// deviceId field. Returns true only when the call succeeds and was not cancelled, and in
		// that case stores the new token.
		private async Task<bool> GetTokenAsync(CancellationToken token)
		{
			var response = await AuthorizationManager.GetTokenTaskAsync(token, login, password, (Application as GuiApp).GetDeviceId(this), 0);
			if (token.IsCancellationRequested) return false;

			if (response.Error == null)
			{
				UpdateToken(AuthorizationManager.authToken.Value);

				return true;
			}

			return false;

		}

		// Half the time left until the token expires, with a minimum of one minute. Example: 40
		// minutes left gives 20 minutes. The absolute value keeps an already expired token from
		// producing a negative delay.
		private long GetExpireDelay()
		{
			return (long)System.Math.Max(System.Math.Abs((AuthorizationManager.authToken.Expiration - DateTime.Now).TotalMilliseconds / 2), 60000);
		}

		// Updates the token used by the next renewal, and writes it to local settings only when
		// REMEMBER_TOKEN is set.
		private void UpdateToken(string token)
		{
			this.token = token;

			if (SettingsManager.localSettings.GetBool("REMEMBER_TOKEN", false))
				SettingsManager.localSettings.PutValue("SAVED_TOKEN", this.token).Commit();
		}

		protected void ScheduleNextCheckSources()
		{
			CancelNextCheckSources();

			var intent = new Intent(this, typeof(PeriodicTasksService));
			intent.SetAction(ACTION_CHECK_SOURCES);
			PendingIntent pendIntent = PendingIntent.GetService(this.ApplicationContext, REQUEST_CHECK_SOURCES_ID, intent, PendingIntentFlags.UpdateCurrent);
			AlarmManager manager = AlarmManager.FromContext(this.ApplicationContext);

			// 900000 ms is 15 minutes between source checks.
			long triggerAtTime = SystemClock.ElapsedRealtime() + 900000L;
			manager.Set(AlarmType.ElapsedRealtime, triggerAtTime, pendIntent);
		}

		protected void CancelNextCheckSources()
		{
			if (checkSourcesCts != null)
			{
				checkSourcesCts.Cancel();
				checkSourcesCts = null;
			}

			var intent = new Intent(this, typeof(PeriodicTasksService));
			intent.SetAction(ACTION_CHECK_SOURCES);
			PendingIntent pendingIntent = PendingIntent.GetService(this.ApplicationContext, REQUEST_CHECK_SOURCES_ID, intent, PendingIntentFlags.NoCreate);
			if (pendingIntent != null)
			{
				AlarmManager manager = AlarmManager.FromContext(this.ApplicationContext);
				manager.Cancel(pendingIntent);
			}
		}

		// Reloads sources through BaseSource's shared instance and, unless cancelled, arms the
		// next check.
		protected async Task CheckSources(CancellationToken token)
		{
			await BaseSource.GetInstance().GetSources(token);

			if (!token.IsCancellationRequested)
				ScheduleNextCheckSources();
		}
			
	}
}
