/*
 * Turns broadcasts from the periodic tasks service into C# events that report download state
 * changes and download progress. Callers subscribe to StateChanged or DownloadProgressChanged.
 * OnReceive then chooses a handler by intent action, reads that action's extras and raises the
 * matching event.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Runtime.CompilerServices;
using static Core.BL.Managers.UpdateManager;
using System.Net;
namespace GUIAndroid.Screens
{
    [BroadcastReceiver]
    public class PeriodicTasksServiceReceiver : BroadcastReceiver
    {

        /// <summary>
        /// Starting each event with an empty delegate lets it be raised without a null check, even
        /// with no subscribers.
        /// </summary>
        public event StateChangedEventHandler StateChanged = delegate { };
        public event DownloadProgressChangedEventHandler DownloadProgressChanged = delegate { };
        public delegate void StateChangedEventHandler(UpdateDownloader.StateEnum state, string Message);
        public delegate void DownloadProgressChangedEventHandler(long total, long completed);

        public override void OnReceive(Context context, Intent intent)
        {
            // Broadcasts with any other action are ignored.
            switch (intent.Action)
            {
                case GUIAndroidService.PeriodicTasksService.ACTION_DOWNLOADING_STATE_CHANGED:
                    // A missing state extra defaults to 0 and is cast to whichever enum member has
                    // value 0.
                    var state = (UpdateDownloader.StateEnum)intent.GetIntExtra(GUIAndroidService.PeriodicTasksService.EXTRA_STATE, 0);
                    var msg = intent.GetStringExtra(GUIAndroidService.PeriodicTasksService.EXTRA_MESSAGE);

                    StateChanged(state, msg);
                    break;

                case GUIAndroidService.PeriodicTasksService.ACTION_NEW_VERSION_DOWNLOADING:
                    {
                        // Missing size extras default to 0, so a broadcast without them reports 0
                        // of 0.
                        long total = intent.GetLongExtra(GUIAndroidService.PeriodicTasksService.EXTRA_VERSION_TOTAL_SIZE, 0);
                        long completed = intent.GetLongExtra(GUIAndroidService.PeriodicTasksService.EXTRA_VERSION_COMPLETED_SIZE, 0);

                        DownloadProgressChanged(total, completed);
                    }
                    break;
            }
        }
    }
}
