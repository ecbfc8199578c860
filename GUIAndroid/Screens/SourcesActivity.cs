using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Support.V7.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Views;

using Core;
using Core.DL;
using Core.BL;

using GUIAndroid;

namespace GUIAndroid.Screens
{
	[Activity(Label = "", ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    [IntentFilter(new[] { "android.intent.action.VIEW" }, Categories = new[] { "android.intent.category.DEFAULT", "android.intent.category.BROWSABLE" }, DataScheme = "bcapp", DataHost = "settings", DataPath = "/upd")]
    public class SourcesActivity : SlidingMenuActivity
	{
        // OnCreate and OnSaveInstanceState must use this same key, or restored state comes back
        // null.
        const string mSources = "sources";
        // Stays null if the link has no such query parameter; btn_yesClick parses it as it is.
        protected string Sources;
        protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.source);

            SetSlidingMenuView(Resource.Layout.activity_sources);
            CreateSlidingMenu(2131231001);

			// A saved bundle wins over the intent, so a recreated activity reuses the stored text
			// instead of reading the link again.
			if (savedInstanceState != null)
			{
                global::Core.Logging.Log(nameof(SourcesActivity) + $" restored memory");
				this.Sources = savedInstanceState.GetString(mSources);
			}
			else if (this.Intent.Action == Intent.ActionView)
                this.Sources = this.Intent.Data.GetQueryParameter(CoreConstants.SIGNATURE_PARAM_UPDATE);
            else
            {
                // On this path the result is Canceled and the activity finishes, but the button
                // wiring below still runs.
                OnFailure();
                Finish();
                this.OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
            }

            using (var btnYes = FindViewById<Button>(Resource.Id.btn_yes))
                btnYes.Click += btn_yesClick;

            using (var btnNo = FindViewById<Button>(Resource.Id.btn_no))
                btnNo.Click += btn_noClick;
        }

        void btn_yesClick(object sender, EventArgs e)
        {
           
            // Any exception from parsing or updating goes to OnFailure, which replaces the result
            // with Canceled; Finish runs either way.
            try
            {
                var parsed = BaseSource.ParseCryptedSources(Sources);

                var updateRes = BaseSource.GetInstance().UpdateSources(parsed, true);
                // Ok is set even when UpdateSources returns false; only the toast text shows which
                // happened.
                SetResult(Result.Ok);
                Toast.MakeText(this, updateRes ? Resource.String.alert_success_upd : Resource.String.alert_not_success_upd, ToastLength.Long).Show();
            }
            catch (Exception)
            {
                OnFailure();
            }
            Finish();
            this.OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
        }

        protected void OnFailure()
        {
            SetResult(Result.Canceled);
            Toast.MakeText(this, Resource.String.alert_server_not_accept, ToastLength.Long).Show();
        }

        void btn_noClick(object sender, EventArgs e)
        {
            SetResult(Result.Canceled);
            Finish();
            this.OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            global::Core.Logging.Log(nameof(SourcesActivity) + $" saved memory");
            outState.PutString(mSources, this.Sources);

            base.OnSaveInstanceState(outState);
        }
        protected override void OnResume()
        {
            base.OnResume();
            SetAnalyticsScreen("Источники");
        }
	}
}
