using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.DL;

namespace Core.BL
{
    /// <summary>
    /// Base for all new ApiMethods events
    /// </summary>
    [Serializable]
    public class BaseApiCallCompletedEventArgs
    {
        public CallError Error { get; set; }

        /// <summary>
        /// Метод API к которому был сделан запрос
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Ответ сервера 
        /// </summary>
        [NonSerialized]
        public Dictionary<string, object> Reply;

        /// <summary>
        /// Метод доступа к контейнеру сообщений об ошибках
        /// </summary>
        public static bool HasUnsentNotifications => NotificationsDictionary.Values.Count(a => !a.IsSent) > 0;
        /// <summary>
        /// Lazy view over the dictionary, so enumerating it twice can give different sets if
        /// reports are added or marked sent in between.
        /// </summary>
        public static IEnumerable<PayloadErrorReport> UnsentNotifications => NotificationsDictionary.Values.Where(a => !a.IsSent);
        /// <summary>
        /// Only reports that are already stored in the dictionary get marked; ones that were never
        /// added are ignored, and ones already sent are skipped.
        /// </summary>
        public static void ProcessSendedNotifications(params PayloadErrorReport[] NotificationsCollection)
        {
            for (int i = 0; i < NotificationsCollection.Length; i++)
            {
                PayloadErrorReport payloadErrorReport = NotificationsCollection[i];
                if (NotificationsDictionary.Values.Contains(payloadErrorReport))
                {
                    if (payloadErrorReport.IsSent)
                        continue;

                    payloadErrorReport.IsSent = true;
                }
            }
        }

        /// <summary>
        /// Записывает в словарь полученные сообщения об ошибкам, для того что бы информация по ним второй раз не посылалась.
        /// </summary>
        /// <param name="Notifications">список сообщений об ошибках</param>
        public static void AddNotifications(params PayloadErrorReport[] Notifications)
        {
            // The lock guards against a parallel add, but reads elsewhere run without it.
            lock (lockNotificationsDictionary)
            {
                for (int i = 0; i < Notifications.Length; i++)
                {
                    var payloadErrorReport = Notifications[i];
                    // Reports are keyed by Hash, so a duplicate keeps the first instance and is
                    // never queued or sent twice.
                    if (!NotificationsDictionary.ContainsKey(payloadErrorReport.Hash))
                    {
                        NotificationsDictionary.Add(payloadErrorReport.Hash, payloadErrorReport);
                    }
                }
            }
        }

        /// <summary>
        /// Entries are never removed, so sent reports stay in memory to block their duplicates.
        /// </summary>
        [NonSerialized]
        protected static Dictionary<string, PayloadErrorReport> NotificationsDictionary = new Dictionary<string, PayloadErrorReport>();
        private static readonly object lockNotificationsDictionary;

        static BaseApiCallCompletedEventArgs()
        {
            lockNotificationsDictionary=new object();
            // Started once per process, the first time the type is used. The loop never ends, and
            // a failed send is logged and retried on the next cycle.
            Task.Factory.StartNew(async () =>
            {
                while (true)
                {
                    // Blocks a pool thread for the full interval, so the first send only happens
                    // five minutes after startup.
                    Thread.Sleep(SendReportInterval);
                    try
                    {
                        await SendPayloadErrorReports();
                    }
                    catch (Exception ex)
                    {
                        Logging.Error($"Exception for SendPayloadErrorReports {ex.Message}");
                    }

                }
            });
        }

        /// <summary>
        /// Five minutes, in milliseconds (5 × 60 × 1000).
        /// </summary>
        private const int SendReportInterval = 300000;

        /// <summary>
        /// Dispatch task for sending errors reports.
        /// </summary>
        /// <returns>Was report send successfully or not.</returns>
        public static async Task<bool> SendPayloadErrorReports()
        {
            bool result = false;
            if (HasUnsentNotifications)
            {
                var pending = UnsentNotifications.ToArray();
                // No cancellation is possible. Each report is sent as its ToString text.
                result = await Managers.ErrorReportingManager.SendErrorReport(CancellationToken.None, pending.Select(a => a.ToString()).ToArray());
                if (result)
                {
                    // Only the reports in this batch are marked; ones added during the send
                    // wait for the next cycle.
                    ProcessSendedNotifications(pending);
                }
            }

            return result;
        }

        public BaseApiCallCompletedEventArgs(CallError Error)
        {
            this.Error = Error;
        }

    }
}
