using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;

using Core.BL;
using Core.BL.Managers;
using Core.DL;
using GUIAndroid;
using GUIAndroid.Screens;

namespace GUIAndroidService
{
	/// <summary>
	/// Keeps an eye on the helpdesk chat while its screen is not shown: OnlineMessagesHelpdeskFragment
	/// starts it when the chat screen goes to the background with a chat open, and stops it when the
	/// screen comes back. It polls the messages through HelpdeskManager and counts the operator
	/// messages that came since it started (UnreadedMessages, shown by the drawer); a new one is told
	/// by a notification, the one the chat screen clears when it comes back.
	/// </summary>
	[Service(Exported = false), IntentFilter(new string[] { "com.beltetra.full.helpdesk" })]
	public class Helpdesk : Service
	{
		public const int NOTIFICATION_ID = 1;

		const int PollInterval = 10000;

		/// <summary>
		/// The operator messages that came since the chat screen was left; 0 while the service is not running.
		/// </summary>
		public static int UnreadedMessages { get; private set; }

		CancellationTokenSource cts;
		long lastSeenMessageId;

		public override IBinder OnBind(Intent intent)
		{
			return null;
		}

		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			if (cts == null)
			{
				cts = new CancellationTokenSource();
				lastSeenMessageId = HelpdeskManager.Messages == null || HelpdeskManager.Messages.Count == 0 ? 0 : HelpdeskManager.Messages.Max(m => m.Id);
				UnreadedMessages = 0;
				Poll(cts.Token);
			}

			return StartCommandResult.Sticky;
		}

		public override void OnDestroy()
		{
			if (cts != null)
			{
				cts.Cancel();
				cts = null;
			}

			UnreadedMessages = 0;
			base.OnDestroy();
		}

		async void Poll(CancellationToken token)
		{
			while (!token.IsCancellationRequested && HelpdeskManager.IsAuthorized())
			{
				try
				{
					await Task.Delay(PollInterval, token);

					var result = await HelpdeskManager.ListMessagesTaskAsync(token, LanguageMapper.CurrentLanguage);
					if (token.IsCancellationRequested || result.Error != null)
						continue;

					var unread = HelpdeskManager.Messages.Count(m => m.Status == HelpdeskMessage.StatusEnum.OperatorMessage && m.Id > lastSeenMessageId);
					if (unread > UnreadedMessages)
						Notify();
					UnreadedMessages = unread;
				}
				catch (OperationCanceledException)
				{
				}
				catch (Exception ex)
				{
					Core.Logging.Error("Helpdesk: polling the messages failed", ex.Message);
				}
			}
		}

		void Notify()
		{
			var intent = new Intent(ApplicationContext, typeof(HelpdeskScreen));
			intent.AddFlags(ActivityFlags.NewTask);
			var pendingIntent = PendingIntent.GetActivity(ApplicationContext, 0, intent, PendingIntentFlags.UpdateCurrent);

			var notification = new NotificationCompat.Builder(this)
				.SetContentIntent(pendingIntent)
				.SetSmallIcon(Resource.Drawable.bc_small_icon)
				.SetAutoCancel(true)
				.SetContentTitle(GetString(Resource.String.HelpdeskTitle))
				.SetContentText(GetString(Resource.String.helpdeskMessageIsAvailable))
				.Build();

			var notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;
			notificationManager.Notify(NOTIFICATION_ID, notification);
		}
	}
}
