/*
 * Hosts one web-content fragment inside a sliding-menu activity, building that fragment from the
 * API and analytics section extras of the launching intent and titling the menu from the TITLE
 * extra.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;


namespace GUIAndroid.Screens
{
	[Activity(Label = "", ConfigurationChanges=ConfigChanges.Orientation|ConfigChanges.KeyboardHidden|ConfigChanges.ScreenSize)]
	public class CommonWebScreen : CommonFragmentScreen
	{
		public const string TITLE_EXTRA = "TITLE";
		public const string API_SECTION_EXTRA = "API_SECTION";
		public const string ANALYTICS_SECTION_EXTRA = "ANALYTICS_SECTION";

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.HelpdeskScreenView); 

			SetSlidingMenuView(Resource.Layout.HelpdeskScreenRightMenuView);
			CreateSlidingMenu(Intent.GetStringExtra("TITLE"));

			// The fragment is attached only when the back stack is empty. One already registered
			// under the COMMON_WEB tag is reused before a new one is created.
			if (this.SupportFragmentManager.BackStackEntryCount == 0)
			{
				var commonWebFragment = this.SupportFragmentManager.FindFragmentByTag("COMMON_WEB") as CommonWebFragment;
				if (commonWebFragment == null)
				{
					commonWebFragment = CommonWebFragment.NewInstance(Intent.GetStringExtra(API_SECTION_EXTRA), Intent.GetStringExtra(ANALYTICS_SECTION_EXTRA));
				}
				SwitchScreens (commonWebFragment, false, true, "COMMON_WEB");
			}
		}
	}
}
