/*
 * Shows the helpdesk ban message as HTML in a WebView, with a back button that closes the
 * activity. The message comes from HelpdeskManager on first creation and from the saved bundle
 * after recreation, and OnSaveInstanceState writes it back under EXTRA_MESSAGE for that purpose.
 * OnResume reports the screen to analytics.
 */
using System;

using Android.App;
using Android.Webkit;
using Android.Widget;
using Android.Views;
using Android.OS;
using Android.Support.V4.App;

using Core.BL;
using Core.BL.Managers;


namespace GUIAndroid.Screens
{
    public class UserBannedFragment : CommonHelpdeskFragment
    {
        public const string EXTRA_MESSAGE = "MESSAGE";
        protected string bannedMessage = "";

        public UserBannedFragment()
        {
        }

        /// <summary>
        /// Runs on every resume, not once per creation, so returning to the screen reports it
        /// again.
        /// </summary>
        public override void OnResume ()
        {
            base.OnResume ();
            SetAnalyticsScreen (GoogleAnalyticsScreenNames.HelpdeskUserBanned);
        }

        public override Android.Views.View OnCreateView (Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView (inflater, container, savedInstanceState);            
            var view = inflater.Inflate (Resource.Layout.UserBlockedFragment, container, false);
    
            var backButton = view.FindViewById<Android.Widget.Button> (Resource.Id.CommonBackButton);
            var messageWebView = view.FindViewById<Android.Webkit.WebView> (Resource.Id.helpdeskUserBlockedText);
                        
            // Reusing the saved text keeps the same message on screen after a configuration change
            // instead of asking HelpdeskManager again.
            if (savedInstanceState != null) 
            {
                bannedMessage = savedInstanceState.GetString (EXTRA_MESSAGE);
            } 
            else
            {
                bannedMessage = HelpdeskManager.BannedMessage ();
            }

            messageWebView.LoadDataWithBaseURL (null, bannedMessage, "text/html", "UTF-8", null);

            backButton.Click += backButton_Click;

            return view;
        }

        public override void OnSaveInstanceState (Bundle outState)
        {
            base.OnSaveInstanceState (outState);
            outState.PutString (EXTRA_MESSAGE, bannedMessage);
        }

        private void backButton_Click (object sender, System.EventArgs args)
        {
            // The transition override comes after Finish so the closing activity uses the
            // back-navigation animations.
            Activity.Finish ();
            Activity.OverridePendingTransition (Resource.Animation.activity_back_in, Resource.Animation.activity_back_out);
        }  
    }
}
