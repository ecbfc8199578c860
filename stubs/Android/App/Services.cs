// Stand-in for Android.App's services and system managers of Mono.Android: Service and IntentService (each
// IntentService runs OnHandleIntent on its own worker thread, one intent after another, as Android does),
// PendingIntent, AlarmManager (timers on the UI queue), NotificationManager and Notification (recorded).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.StandIn;

namespace Android.App
{
	public enum StartCommandResult
	{
		NotSticky = 2,
		Sticky = 1,
		RedeliverIntent = 3,
	}

	[Flags]
	public enum StartCommandFlags
	{
		Redelivery = 1,
		Retry = 2,
	}

	public abstract class Service() : ContextWrapper
	{
		int lastStartId;


		public Application Application => Droid.Application;
		public virtual void OnCreate() { }
		public virtual StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
		public virtual void OnDestroy() { }
		public abstract IBinder OnBind(Intent intent);
		internal virtual void DeliverStart(Intent intent) => OnStartCommand(intent, 0, ++lastStartId);
	}

	/// <summary>Queues the intents it is started with and handles them one by one on its worker thread.</summary>
	public abstract class IntentService : Service
	{
		readonly BlockingCollection<Intent> pending = new BlockingCollection<Intent>();
		readonly string name;
		Thread worker;
		int outstanding;

		protected IntentService()
		{
			name = GetType().Name;
		}

		protected IntentService(string name)
		{
			this.name = name;
		}

		public override IBinder OnBind(Intent intent) => null;
		protected abstract void OnHandleIntent(Intent intent);
		public override void OnCreate()
		{
			base.OnCreate();
		}

		public override StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
		{
			EnsureWorker();
			Interlocked.Increment(ref outstanding);
			pending.Add(intent);
			return StartCommandResult.NotSticky;
		}

		public override void OnDestroy()
		{
			// Completing the queue lets the worker still handle the intents already queued before
			// it stops, whereas Android's IntentService quits its looper in onDestroy and drops
			// them.
			pending.CompleteAdding();
			base.OnDestroy();
		}

		void EnsureWorker()
		{
			if (worker != null)
				return;
			worker = new Thread(() =>
			{
				foreach (var intent in pending.GetConsumingEnumerable())
				{
					try
					{
						OnHandleIntent(intent);
					}
					catch (Exception ex)
					{
						// An exception from OnHandleIntent is reported and the next intent is
						// handled, whereas on Android it goes uncaught on the worker thread and
						// ends the app's process.
						UiThread.Report(ex);
					}
					if (Interlocked.Decrement(ref outstanding) == 0)
					{
						UiThread.Post(() =>
						{
							if (Volatile.Read(ref outstanding) == 0)
								Droid.StopService(GetType());
						});
					}
				}
			});
			worker.Name = "IntentService[" + name + "]";
			worker.IsBackground = true;
			worker.Start();
		}

		/// <summary>True while intents are queued or being handled (a driver may wait for it).</summary>
		public bool IsBusy => Volatile.Read(ref outstanding) > 0;
	}

	[Flags]
	public enum PendingIntentFlags
	{
		OneShot = 0x40000000,
		NoCreate = 0x20000000,
		CancelCurrent = 0x10000000,
		UpdateCurrent = 0x08000000,
		Immutable = 0x04000000,
	}

	public sealed class PendingIntent : Java.Lang.Object
	{
		enum Kind
		{
			Activity,
			Service,
			Broadcast,
		}

		static readonly List<PendingIntent> live = new List<PendingIntent>();
		readonly Kind kind;
		readonly Context context;
		readonly int requestCode;
		Intent intent;

		PendingIntent(Kind kind, Context context, int requestCode, Intent intent)
		{
			this.kind = kind;
			this.context = context;
			this.requestCode = requestCode;
			this.intent = intent;
		}

		public Intent Intent => intent;

		static PendingIntent Get(Kind kind, Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			lock (live)
			{
				var existing = live.FirstOrDefault(p => p.kind == kind && p.requestCode == requestCode && p.intent.FilterEquals(intent));
				if ((flags & PendingIntentFlags.NoCreate) != 0)
					return existing;
				if (existing != null && (flags & PendingIntentFlags.CancelCurrent) != 0)
				{
					existing.Cancel();
					existing = null;
				}
				if (existing != null)
				{
					if ((flags & PendingIntentFlags.UpdateCurrent) != 0)
						existing.intent = new Intent(intent);
					return existing;
				}
				var p = new PendingIntent(kind, context, requestCode, new Intent(intent));
				live.Add(p);
				return p;
			}
		}

		internal static void Reset()
		{
			lock (live)
				live.Clear();
		}

		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(Kind.Activity, context, requestCode, intent, flags);
		public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(Kind.Service, context, requestCode, intent, flags);
		public void Cancel()
		{
			lock (live)
				live.Remove(this);
		}

		/// <summary>Does what the intent was made for (start the activity or service, or send the broadcast).</summary>
		public void Send()
		{
			// Send neither checks the live list nor acts on OneShot, so a cancelled or already
			// sent one-shot PendingIntent fires again here, whereas Android throws
			// PendingIntent.CanceledException.
			switch (kind)
			{
				case Kind.Activity:
					var i = new Intent(intent);
					i.AddFlags(ActivityFlags.NewTask);
					Droid.StartActivity(Droid.SystemContext, i, -1, null);
					break;
				case Kind.Service:
					Droid.StartService(context, intent);
					break;
				default:
					Droid.SendBroadcast(context, intent);
					break;
			}
		}
	}

	public enum AlarmType
	{
		RtcWakeup = 0,
		Rtc = 1,
		ElapsedRealtimeWakeup = 2,
		ElapsedRealtime = 3,
	}

	/// <summary>Alarms become timers on the UI queue that send their PendingIntent.</summary>
	public class AlarmManager() : Java.Lang.Object
	{
		readonly Dictionary<PendingIntent, object> alarms = new Dictionary<PendingIntent, object>();


		public static AlarmManager FromContext(Context context) => (AlarmManager)context.GetSystemService(Context.AlarmService);
		public void Set([GeneratedEnum] AlarmType type, long triggerAtMillis, PendingIntent operation)
		{
			Cancel(operation);
			long delay;
			if (type == AlarmType.Rtc || type == AlarmType.RtcWakeup)
				delay = triggerAtMillis - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			else
				delay = triggerAtMillis - SystemClock.ElapsedRealtime();
			var token = new object();
			lock (alarms)
				alarms[operation] = token;
			UiThread.PostDelayed(() =>
			{
				lock (alarms)
				{
					if (!alarms.TryGetValue(operation, out var t) || t != token)
						return;
					alarms.Remove(operation);
				}
				operation.Send();
			}, Math.Max(0, delay), token);
		}

		public void Cancel(PendingIntent operation)
		{
			if (operation == null)
				return;
			object token;
			lock (alarms)
			{
				if (!alarms.TryGetValue(operation, out token))
					return;
				alarms.Remove(operation);
			}
			UiThread.Remove((t, a) => t == token);
		}

		/// <summary>The pending intents with an alarm set (for a driver).</summary>
		public IReadOnlyCollection<PendingIntent> Alarms
		{
			get
			{
				lock (alarms)
					return alarms.Keys.ToList();
			}
		}
	}

	public class Notification : Java.Lang.Object
	{
		public string ContentTitle { get; internal set; }
		public string ContentText { get; internal set; }
		public int SmallIcon { get; internal set; }
		public PendingIntent ContentIntent { get; internal set; }
		public bool AutoCancel { get; internal set; }
		public System.Collections.Generic.List<string> Actions { get; } = new System.Collections.Generic.List<string>();
		/// <summary>What each action's button does, in the order of Actions.</summary>
		public System.Collections.Generic.List<PendingIntent> ActionIntents { get; } = new System.Collections.Generic.List<PendingIntent>();

		public override string ToString() => "Notification \"" + ContentTitle + "\": " + ContentText;
	}

	public class NotificationManager() : Java.Lang.Object
	{
		public void Notify(int id, Notification notification)
		{
			lock (Droid.Notifications)
				Droid.Notifications[id] = notification;
		}

		/// <summary>
		/// The tag is ignored, so notifications with different tags and the same id replace each
		/// other here; on Android the tag and id together identify a notification.
		/// </summary>
		public void Notify(string tag, int id, Notification notification) => Notify(id, notification);
		public void Cancel(int id)
		{
			lock (Droid.Notifications)
				Droid.Notifications.Remove(id);
		}
	}
}
