/*
 * Android activity for the sign-in flow, showing one fragment at a time in a shared layout with a
 * sliding help menu. When it is first created with an empty back stack, it opens either
 * registration or sign-in, chosen by the launching intent's action. Fragments then call back
 * through IPasswordRecovering and IRegistration to move to password recovery or registration. Each
 * switch first looks up an existing fragment by its class-name tag and creates one only if none is
 * found.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace GUIAndroid.Screens
{
    [Activity(Label = "", WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden)]
    public class AuthorizationScreen : CommonFragmentScreen, IPasswordRecovering, IRegistration
    {
        /// <summary>
        /// The action matched in OnCreate is this value prefixed with the class name, giving
        /// "AuthorizationScreen_REGISTER"; any other action, including none, opens sign-in.
        /// </summary>
        public const string ACTION_REGISTER = "REGISTER";

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.screen_open_fragment);
            SetSlidingMenuView(Resource.Layout.screen_helpdesk);
            CreateSlidingMenu(Resource.Drawable.close);

            // A non-empty back stack means fragments are already in place, so no initial fragment
            // is added on top of them.
            if (SupportFragmentManager.BackStackEntryCount == 0)
            {
                if (Intent.Action ==$"{nameof(AuthorizationScreen)}_{ACTION_REGISTER}")
                {
                    ShowRegistrationFragment();
                }
                else
                    ShowAuthorizationFragment();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        protected void ShowAuthorizationFragment()
        {
            var tag = nameof(AuthorizationFragment);
            // The "as" cast yields null both when no fragment has the tag and when the tagged one
            // is another type, and either case creates a new instance.
            AuthorizationFragment fragment = SupportFragmentManager.FindFragmentByTag(tag) as AuthorizationFragment;
            if (fragment == null)
                fragment = AuthorizationFragment.NewInstance();
            SwitchScreens(fragment, false, true, tag);
        }

        protected void ShowRegistrationFragment()
        {
            string tag = nameof(RegistrationFragment);
            RegistrationFragment fragment = SupportFragmentManager.FindFragmentByTag(tag) as RegistrationFragment;
            
            if (fragment == null)
                fragment = RegistrationFragment.NewInstance(null);

            SwitchScreens(fragment, false, true, tag);
        }

        #region IPasswordRecovering implementation

        void IPasswordRecovering.OnRecoverNeeded()
        {
            var tag = nameof(ForgotPasswordFragment);
            ForgotPasswordFragment fragment = SupportFragmentManager.FindFragmentByTag(tag) as ForgotPasswordFragment;
            if (fragment == null)
                fragment = ForgotPasswordFragment.NewInstance();
            // Recovery and registration requested from a fragment pass true, false to
            // SwitchScreens, the reverse of the initial fragments.
            SwitchScreens(fragment, true, false, tag);
        }

        #endregion

        #region IRegistration implementation

        void IRegistration.OnRegistrationNeeded(long? uid)
        {
            var tag = nameof(RegistrationFragment);
            RegistrationFragment fragment = SupportFragmentManager.FindFragmentByTag(nameof(RegistrationFragment)) as RegistrationFragment;
            // The uid is used only when a new fragment is created; a fragment found by tag keeps
            // whatever uid it was built with.
            if (fragment == null)
                fragment = RegistrationFragment.NewInstance(uid);
            SwitchScreens(fragment, true, false, tag);
        }

        void IRegistration.RegistrationDone()
        {
            // The screen returns to sign-in before the success dialog is shown.
            ShowAuthorizationFragment();
            using (AlertDialog.Builder builder = new AlertDialog.Builder(this))
            {
                builder.SetTitle(Resource.String.registration_success);
                // The empty handler gives the button no action beyond closing the dialog.
                builder.SetPositiveButton(GetString(Resource.String.success), (sender, args) => { });
                builder.Create().Show();
            }
        }

        #endregion
    }
}
