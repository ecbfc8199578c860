/*
 * Android activity that shows the transaction rules fragment in the shared single-fragment layout
 * with a sliding help menu, adding it only when the back stack is empty.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace GUIAndroid.Screens
{
	[Activity(Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden)]
	public class TransactionRules : CommonFragmentScreen
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

            SetContentView(Resource.Layout.screen_open_fragment);
            SetSlidingMenuView(Resource.Layout.screen_helpdesk);
            CreateSlidingMenu(Resource.Drawable.close);

            // Fragments already on the back stack are kept as they are, so nothing is added again.
            if (SupportFragmentManager.BackStackEntryCount > 0)
                return;

			var tag = nameof(TransactionRulesFragment);
			// An existing fragment with this tag is reused; a new one is made only if none is
			// found.
			TransactionRulesFragment fragment = SupportFragmentManager.FindFragmentByTag(tag) as TransactionRulesFragment;
			if (fragment == null)
			{
				fragment = TransactionRulesFragment.NewInstance();
			}
			SwitchScreens(fragment, false, true, tag);
		}
    }
}
