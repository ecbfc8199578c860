/*
 * Keeps a shared in-memory list of the signed-in user's notifications and raises
 * NotificationsChanged when it changes. GetNotificationsTaskAsync merges server results into the
 * list, and NotificationReadedTaskAsync drops one item locally before telling the server it was
 * read. A handler attached in the static constructor empties the list when authorization is lost,
 * so nothing from a previous session survives a sign-out.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core;

namespace Core.BL.Managers
{
	public static class NotificationsManager
	{
		public delegate void NotificationsChangedHandler();

		public class GetNotificationsCompletedEventArgs : BaseApiCallCompletedEventArgs
		{
			public List<Notification> Notifications;

			public GetNotificationsCompletedEventArgs(List<Notification> notifications, DL.CallError error) : base(error)
			{
				this.Notifications = notifications;
			}
		}

		public class NotificationReadedCompletedEventArgs : BaseApiCallCompletedEventArgs
		{
			public NotificationReadedCompletedEventArgs(DL.CallError error) : base(error)
			{
			}
		}

		/// <summary>
		/// Starts as an empty delegate, so it is never null and can be invoked without a check.
		/// </summary>
		private static NotificationsChangedHandler NotificationsChangedEvent = delegate { };
		public static event NotificationsChangedHandler NotificationsChanged { add { NotificationsChangedEvent += value; } remove { NotificationsChangedEvent -= value; } }
		public static ObservableCollection<Notification> Notifications;

		public const long UpdateNotificationsInterval = 1800000;

		static NotificationsManager()
		{
			Notifications = new ObservableCollection<Notification>();
			AuthorizationManager.AuthorizationChanged += delegate(bool authorized)
			{
				if (!authorized)
				{
					Notifications.Clear();

					if (NotificationsChangedEvent != null)
						NotificationsChangedEvent();
				}
			};
		}

		public static async Task<GetNotificationsCompletedEventArgs> GetNotificationsTaskAsync(CancellationToken token, string LangIso3)
		{
			// Without authorization, no server call is made and a BL-type error is returned.
			if (!AuthorizationManager.IsAuthorized)
				return new GetNotificationsCompletedEventArgs(null, new DL.CallError(DL.CallError.ErrorTypes.BL));

			GetNotificationsCompletedEventArgs result = await DAL.NotificationsManager.GetNotificationsTaskAsync(token, AuthorizationManager.AuthorizationToken, LangIso3);

			// Authorization may be lost during the await. Returning null here keeps a late
			// response from refilling the list that sign-out just cleared, so callers must handle
			// a null result.
			if (!AuthorizationManager.IsAuthorized)
				return null;

			// Only items not already present by Contains are added, and none are removed. The
			// event fires once, and only if at least one item was added. Errors go to
			// CheckAuthorizationError.
			if (result.Error == null)
			{
				var isChanged = false;
				foreach (Notification item in result.Notifications)
				{
					if (!Notifications.Contains(item))
					{
						Notifications.Add(item);
						isChanged = true;
					}
				}

				if (isChanged)
				{
					if (NotificationsChangedEvent != null)
						NotificationsChangedEvent();
				}
			}
			else
				AuthorizationManager.CheckAuthorizationError(result.Error);

			return result;
		}

		public static async Task<NotificationReadedCompletedEventArgs> NotificationReadedTaskAsync(CancellationToken token, long id)
		{
			if (!AuthorizationManager.IsAuthorized)
				return new NotificationReadedCompletedEventArgs(new DL.CallError(DL.CallError.ErrorTypes.BL));

			// The item leaves the local list and listeners are notified before the server call,
			// whatever that call returns.
			Notification notification = Notifications.Where(n => n.Id == id).FirstOrDefault();
			if (notification != null)
			{
				Notifications.Remove(notification);
				NotificationsChangedEvent();
			}

			NotificationReadedCompletedEventArgs result = await DAL.NotificationsManager.NotificationReadedTaskAsync(token, AuthorizationManager.AuthorizationToken, id);

			if (result.Error != null)
			{
				AuthorizationManager.CheckAuthorizationError(result.Error);
			}

			return result;
		}
	}
}
