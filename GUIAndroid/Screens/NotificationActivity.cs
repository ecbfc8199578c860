/*
 * Dismisses a notification through an activity that shows nothing. GetDismissIntent builds a
 * PendingIntent that carries the notification id. When that intent fires, OnCreate cancels the
 * notification with that id and finishes at once.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace GUIAndroid.Screens
{
    [Activity(Label = "")]
    public class NotificationActivity : Activity
    {
        /// <summary>
        /// Extra key shared by GetDismissIntent and OnCreate.
        /// </summary>
        public static string NOTIFICATION_ID = "notification";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;
            // -1 is the fallback when the intent carries no id.
            var notificationId = Intent.GetIntExtra(NotificationActivity.NOTIFICATION_ID, -1);

            notificationManager.Cancel(notificationId);

            Finish();
        }

        public static PendingIntent GetDismissIntent(int notificationId, Context context)
        {
            var intent = new Intent(context, typeof(NotificationActivity));
            intent.PutExtra(NotificationActivity.NOTIFICATION_ID, notificationId);
            // Request code 0 with CancelCurrent makes each new dismiss intent replace the previous
            // pending one.
            return PendingIntent.GetActivity(context, 0, intent, PendingIntentFlags.CancelCurrent);
        }
    }
}
