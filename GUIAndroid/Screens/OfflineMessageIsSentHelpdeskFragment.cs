/*
 * Shows the confirmation screen after an offline helpdesk message is sent; its close button
 * finishes the hosting activity with a slide animation.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Content;
using System;

namespace GUIAndroid.Screens
{
    public class OfflineMessageIsSentHelpdeskFragment : Android.Support.V4.App.Fragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.HelpDeskOfflineMessageIsSent, container, false);

            Button closeButton = view.FindViewById<Button>(Resource.Id.offlineHdCloseButton);
            closeButton.Click += HandleCloseButttonClick;

            return view;
        }

        private void HandleCloseButttonClick(object sender, EventArgs e)
        {
            this.Activity.Finish();
            // Called right after Finish so the slide animation replaces the default exit
            // transition.
            this.Activity.OverridePendingTransition(Resource.Animation.animSlideInLeft, Resource.Animation.animSlideOutLeft);
        }
    }
}
