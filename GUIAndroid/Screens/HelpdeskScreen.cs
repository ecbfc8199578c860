/*
 * Hosts the helpdesk flow as a series of fragments in one activity, starting with an
 * operator-check fragment; the listener callbacks drive the rest. After the check, a banned user
 * gets the banned screen, no operators leads to the offline-message form, and available operators
 * lead to the online authorization form, or straight to the message list if already authorized.
 * Completing authorization opens the message list, and sending an offline message opens a
 * confirmation. Ban notifications from HelpdeskManager are only handled between OnResume and
 * OnPause.
 */
using Android.App;
using Android.Content.PM;
using Android.Support.V4.App;
using Android.Views;

using Core.BL;
using Core.BL.Managers;

namespace GUIAndroid.Screens {
    [Activity (Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class HelpdeskScreen : CommonFragmentScreen, IOperatorsCheckListener, IHelpdeskAuthorizationListener, IOnlineChatListener, IHelpdeskOfflineMessageListener {
        protected override void OnCreate (Android.OS.Bundle bundle) {
            base.OnCreate (bundle);
            SetContentView (Resource.Layout.Screen_Fragment);
            SetSlidingMenuView (Resource.Layout.Screen_FragmentMenu);
            CreateSlidingMenu (Resource.String.txt_HelpdeskScreen_Header);
            // The initial fragment is only added when the back stack is empty. Orientation and
            // screen size changes are declared in the attribute and handled by the activity, so
            // they do not recreate it.
            if (SupportFragmentManager.BackStackEntryCount == 0) {
                SwitchScreens (new CallForOperatorHelpdeskFragment (), false, true);
                }
            }

        public void ShowSendMessageFragment (bool IsOperatorsAvailable) {
            if (!IsOperatorsAvailable) {
                // Fragments are looked up by tag and reused, so switching to the same state again
                // does not build a new instance.
                var offline = SupportFragmentManager.FindFragmentByTag ("OfflineHelpdeskFragment") as OfflineHelpdeskFragment;
                if (offline == null) {
                    offline = new OfflineHelpdeskFragment ();
                    }
                SwitchScreens (offline, false, true, "OfflineHelpdeskFragment");
                return;
                }
            // An already authorized helpdesk session skips the authorization form and opens the
            // message list without animation.
            if (HelpdeskManager.IsAuthorized ()) {
                SwitchToOnlineMessages (false);
                }
            else {
                var auth = SupportFragmentManager.FindFragmentByTag ("OnlineAuthorizationHelpdeskFragment") as OnlineAuthorizationHelpdeskFragment;
                if (auth == null) {
                    auth = new OnlineAuthorizationHelpdeskFragment ();
                    }
                SwitchScreens (auth, false, true, "OnlineAuthorizationHelpdeskFragment");
                }
            }

        void IHelpdeskAuthorizationListener.AuthorizationCompleted () {
            SwitchToOnlineMessages ();
            }

        void IOperatorsCheckListener.CallForOperatorsCompleted (bool isOperatorsAvailable) {
            if (HelpdeskManager.IsBanned ()) {
                // An empty message is passed because OnBannedStateChanged only looks at the flag.
                OnBannedStateChanged (true, "");
                }
            else {
                ShowSendMessageFragment (isOperatorsAvailable);
                }
            }

        void IOnlineChatListener.CloseDialogRequested () {
            Finish ();
            OverridePendingTransition (Resource.Animation.Slide_in_shake, Resource.Animation.Slide_out_shake);
            }

        void IHelpdeskOfflineMessageListener.MessageHasBeenSent () {
            SwitchScreens (new OfflineMessageIsSentHelpdeskFragment (), true, true);
            }

        public void SwitchToOnlineMessages (bool animated = true) {
            var messages = SupportFragmentManager.FindFragmentByTag ("OnlineMessagesHelpdeskFragment") as OnlineMessagesHelpdeskFragment;
            if (messages == null) {
                messages = new OnlineMessagesHelpdeskFragment ();
                }
            SwitchScreens (messages, animated, true, "OnlineMessagesHelpdeskFragment");
            }

        protected override void OnPause () {
            base.OnPause ();
            HelpdeskManager.BannedStateChangedChanged -= OnBannedStateChanged;
            }

        protected void OnBannedStateChanged (bool isUserBanned, string message) {
            // A false flag changes nothing and the current fragment stays.
            if (isUserBanned) {
                var dialog = new UserBannedFragment ();
                SwitchScreens (dialog, false, true, "UserBannedFragment");
                }
            }

        protected override void OnResume () {
            base.OnResume ();
            HelpdeskManager.BannedStateChangedChanged += OnBannedStateChanged;
            }

        public override bool OnCreateOptionsMenu (IMenu menu) {
            MenuInflater.Inflate (Resource.Menu.items, menu);
            return base.OnCreateOptionsMenu (menu);
            }

        }
    }
