/*
 * An activity that lists the notifications from NotificationsManager through NotificationsAdapter,
 * inside the sliding-menu layout. While the activity is resumed it listens for
 * NotificationsChanged, then refreshes the list and shows a hint when nothing remains. A tap on a
 * row's read button comes back through the adapter's ItemReaded event, which forwards the id to
 * NotificationReadedTaskAsync.
 */
using System;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Core.BL;
using Core.BL.Managers;
using Java.Interop;
using Object = Java.Lang.Object;

namespace GUIAndroid.Screens
{
    [Activity(Label = "", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden | ConfigChanges.Orientation)]
    public class Notifications : AuthorizationRequiredActivity
    {
        private ListView _listView;
        private NotificationsAdapter _adapter;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetSupportProgressBarVisibility(false);
            SetContentView(Resource.Layout.tWithList);
            SetSlidingMenuView(Resource.Layout.sliding_menu_side);
            CreateSlidingMenu(Resource.Id.sliding_menu_main_content);

            // Both the adapter and the empty check below read NotificationsManager.Notifications.
            _adapter = new NotificationsAdapter(this, NotificationsManager.Notifications);
            _listView = FindViewById<ListView>(Resource.Id.CountryListView);
            _listView.Adapter = _adapter;
            _adapter.ItemReaded += _adapter_ItemReaded;

            // Runs once at creation, so an empty collection shows the hint before any change event
            // arrives.
            HandleNotificationsCountChange();
        }

        protected void HandleNotificationsCountChange()
        {
            // The null-conditional call skips the refresh if the adapter has not been assigned
            // yet.
            _adapter?.NotifyDataSetChanged();

            // This code only ever shows the hint; it never hides it when notifications arrive.
            if (NotificationsManager.Notifications.Count < 1)
                ShowHint(Resource.String.emptyNotificationsText);
        }

        protected override void OnResume()
        {
            base.OnResume();
            SetAnalyticsScreen("Notifications");
            HighlightItem(MenuItemId.Notifications);
            // Subscribing here and unsubscribing in OnPause keeps a single subscription, and only
            // while the activity is in the foreground.
            NotificationsManager.NotificationsChanged += HandleNotificationsCountChange;
        }

        protected override void OnPause()
        {
            base.OnPause();
            NotificationsManager.NotificationsChanged -= HandleNotificationsCountChange;
        }

        /// <summary>
        /// Awaits the mark-as-read call with no way to cancel it.
        /// </summary>
        private async void _adapter_ItemReaded(object sender, long id)
        {
            await NotificationsManager.NotificationReadedTaskAsync(CancellationToken.None, id);
        }
    }
}
