/*
 * Fetches a user's notifications and marks single ones read through a NotificationsSource, turning
 * each raw API reply into a result object for the business layer. One instance, made by the static
 * constructor, holds the source. Each public static async method awaits a source call and passes
 * the reply to a private parser that builds the event args. A notification list that fails to
 * parse comes back as a parse CallError rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using fastJSON;

namespace Core.DAL
{
    public class NotificationsManager
    {
        private NotificationsSource notificationsSource;
        /// <summary>
        /// Shared by both static entry points and set once by the static constructor, so callers
        /// never construct this class.
        /// </summary>
        private static NotificationsManager _instance;

        static NotificationsManager()
        {
            NotificationsManager._instance = new NotificationsManager();
        }

        protected NotificationsManager()
        {
            notificationsSource = new NotificationsSource();
        }

        /// <summary>
        /// Checks each required key and its type before reading, so a missing or mistyped field
        /// throws here. The item is read as a Dictionary&lt;string, object&gt;. Timestamp must
        /// match the day-first, 24-hour pattern below exactly, or ParseExact throws.
        /// </summary>
        private Core.BL.Notification ParseNotification(object data, string actionName)
        {
            BaseParser.CheckAttribute(data, "ID", typeof(Int64), actionName);
            BaseParser.CheckAttribute(data, "Message", typeof(string), actionName);
            BaseParser.CheckAttribute(data, "Title", typeof(string), actionName);
            BaseParser.CheckAttribute(data, "Timestamp", typeof(string), actionName);
            CultureInfo provider = CultureInfo.InvariantCulture;
            string format = "dd.MM.yyyy HH:mm:ss";
            return new Core.BL.Notification((long)((data as Dictionary<string, object>)["ID"]))
            {
                Message = Convert.ToString((data as Dictionary<string, object>)["Message"]),
                Title = Convert.ToString((data as Dictionary<string, object>)["Title"]),
                Timestamp = DateTime.ParseExact(Convert.ToString((data as Dictionary<string, object>)["Timestamp"]), format, provider)
            };
        }

        private Core.BL.Managers.NotificationsManager.GetNotificationsCompletedEventArgs ParseNotificationList(ApiCallCompletedEventArgs e)
        {
            List<Core.BL.Notification> data = null;
            // Parsing runs only when the call succeeded. Otherwise data stays null and the call's
            // own error is passed on.
            if (e.Error == null)
            {
                try
                {
                    data = new List<Core.BL.Notification>();
                    // A reply without a Notifications list yields an empty list, not null.
                    if (BaseParser.HasOptionalAttribute(e.Reply, "Notifications", typeof(List<object>), "GetUserOffers"))
                        foreach (object i in e.Reply["Notifications"] as List<object>)
                            data.Add(ParseNotification(i, "GetUserOffersLine"));
                }
                catch (Exception ex)
                {
                    // One bad item discards the whole list and replaces the error with a parse
                    // CallError.
                    data = null;
                    e.Error = new CallError(CallError.ErrorTypes.Parse, 2L, e.Url, ex.Message, null, null);
                }
            }
            return new Core.BL.Managers.NotificationsManager.GetNotificationsCompletedEventArgs(data, e.Error);
        }

        private Core.BL.Managers.NotificationsManager.NotificationReadedCompletedEventArgs ParseNotificationReaded(ApiCallCompletedEventArgs e)
        {
            // Carries only the call's error forward and never reads the reply body.
            return new Core.BL.Managers.NotificationsManager.NotificationReadedCompletedEventArgs(e.Error);
        }

        public static async Task<Core.BL.Managers.NotificationsManager.GetNotificationsCompletedEventArgs> GetNotificationsTaskAsync(CancellationToken token, string accessToken, string LangIso3)
        {
            NotificationsManager instance = NotificationsManager._instance;
            // Exceptions thrown by the source call are not caught here and reach the caller.
            ApiCallCompletedEventArgs result = await NotificationsManager._instance.notificationsSource.GetNotificationsTask(token, accessToken, LangIso3);
            return instance.ParseNotificationList(result);
        }


        public static async Task<Core.BL.Managers.NotificationsManager.NotificationReadedCompletedEventArgs> NotificationReadedTaskAsync(CancellationToken token, string accessToken, long id)
        {
            NotificationsManager instance = NotificationsManager._instance;
            ApiCallCompletedEventArgs result = await NotificationsManager._instance.notificationsSource.NotificationReadedTask(token, accessToken, id);
            return instance.ParseNotificationReaded(result);
        }

    }
}
