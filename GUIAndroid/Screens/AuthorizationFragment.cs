/*
 * Login screen: it restores the saved checkbox states, keeps the login button enabled only while
 * both fields hold non-whitespace text, and on submit locks the form and awaits a token request
 * behind a progress dialog. On success it saves the checkbox values and login, asks
 * PeriodicTasksService to renew the token, update account info and check notifications, then
 * navigates back. On failure it maps API error codes to messages or to registration, and offers a
 * retry for non-API errors. The host activity must implement IPasswordRecovering and
 * IRegistration, which OnAttach enforces, and is also cast to AuthorizationScreen and
 * ErrorDialogActivity.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Core;
using Core.DL;
using Core.BL.Managers;
using GUIAndroidService;

namespace GUIAndroid.Screens
{
    [Android.App.ActivityAttribute(ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.Keyboard | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.ScreenSize, LaunchMode = Android.Content.PM.LaunchMode.SingleTask, Label = "Authorization", WindowSoftInputMode = SoftInput.AdjustResize)]
    public class AuthorizationFragment : RefreshableFragment
    {
        private EditText etLogin;
        private EditText etPassword;
        private CheckBox cbRemember;
        private CheckBox cbAutologin;
        private Button bLogin;

        public static AuthorizationFragment NewInstance()
        {
            // An empty Bundle is attached so Arguments is never null for code that reads or adds
            // to it later.
            var fragment = new AuthorizationFragment {Arguments = new Bundle()};
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without this flag OnCreateOptionsMenu is not called for this fragment.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            return inflater.Inflate(Resource.Layout.AuthorizationScreen, container, false);
        }

        public static void OpenRegistrationForm(Context context)
        {
            string productKey = "blSportLite";

            var uri = Android.Net.Uri.Parse(string.Format("https://{1}/{0}/registration?lang={2}",productKey, SettingsManager.CurrentUserSettings.HostMain,
                LanguageMapper.GetLanguageId(LanguageMapper.CurrentLanguage)));
            var intent = new Intent(Intent.ActionView, uri);
            context.StartActivity(intent);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            etLogin = view.FindViewById<EditText>(Resource.Id.etLogin);
            etPassword = view.FindViewById<EditText>(Resource.Id.etPassword);
            bLogin = view.FindViewById<Button>(Resource.Id.bLogin);
            cbRemember = view.FindViewById<CheckBox>(Resource.Id.cbRemember);
            cbAutologin = view.FindViewById<CheckBox>(Resource.Id.cbAutologin);
            // Defaults of false apply when nothing has been saved, which is the case before the
            // first successful login.
            cbRemember.Checked = SettingsManager.localSettings.GetBool("Remember", false);
            cbAutologin.Checked = SettingsManager.localSettings.GetBool("Autologin", false);
            // The saved login is restored only when Autologin was checked; the password is never
            // read back here.
            if (cbAutologin.Checked)
                etLogin.Text = SettingsManager.localSettings.GetString("Login", "");

            // Matches the Remember CheckedChange handler so the initial state follows the same
            // rule: a checked Remember locks Autologin.
            cbAutologin.Enabled = !cbRemember.Checked;
            bLogin.Enabled = CanLogin();
            etPassword.EditorAction += async (sender, e) =>
            {
                // Only the Done action is marked handled, so other editor actions keep their
                // default behaviour.
                e.Handled = false;
                if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
                {
                    // Honours the same CanLogin rule as the button, so Done with an empty field
                    // does nothing.
                    if (bLogin.Enabled)
                        await DoLogin();
                    e.Handled = true;
                }
            };
            etLogin.AfterTextChanged += (sender, e) => bLogin.Enabled = this.CanLogin();
            etPassword.AfterTextChanged += (sender, e) => bLogin.Enabled = this.CanLogin();
            cbRemember.CheckedChange += (sender, e) =>
            {
                // Checking Remember forces Autologin on and locks it; unchecking only unlocks
                // Autologin and leaves it checked.
                if (e.IsChecked)
                    cbAutologin.Checked = true;
                cbAutologin.Enabled = !e.IsChecked;
            };
            bLogin.Click += async (sender, e) => await DoLogin();
            view.FindViewById<TextView>(Resource.Id.tvHaveNoAccount).Click += OpenRegistration_Click;
            // The cast cannot yield null here because OnAttach refuses hosts that do not implement
            // IPasswordRecovering.
            view.FindViewById<TextView>(Resource.Id.tvForgotPassword).Click += (sender, e) => (Activity as IPasswordRecovering).OnRecoverNeeded();
        }

        private void OpenRegistration_Click(object sender, EventArgs e)
        {
            (Activity as IRegistration).OnRegistrationNeeded(0);
        }

        public override void OnResume()
        {
            base.OnResume();
            SetAnalyticsScreen("AuthorizationAndroid");
            (Activity as AuthorizationScreen).SetTitle(Resource.String.AuthorizationTitle);
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        bool CanLogin()
        {
            // Whitespace-only input counts as empty, so "  " in either field keeps the button
            // disabled.
            return !string.IsNullOrWhiteSpace(etLogin.Text) && !string.IsNullOrWhiteSpace(etPassword.Text);
        }

        void ReadOnlyLogin(bool isReadOnly)
        {
            etLogin.Enabled = !isReadOnly;
            etPassword.Enabled = !isReadOnly;
            // On unlock the button is re-enabled only if the fields still pass CanLogin, not
            // unconditionally.
            bLogin.Enabled = !isReadOnly && CanLogin();
            cbAutologin.Enabled = !isReadOnly;
            cbRemember.Enabled = !isReadOnly;
        }

        async Task DoLogin()
        {
            var cts = new System.Threading.CancellationTokenSource();
            // The source is kept in the base class's ctsList; after the await, a cancelled token
            // ends the method early with no error shown.
            ctsList.Add(cts);
            ReadOnlyLogin(true);
            var progressDialog = new Android.App.ProgressDialog(Activity);
            progressDialog.SetTitle(Resource.String.AuthorizationTitle);
            progressDialog.SetMessage(GetString(Resource.String.wait_while_processing));
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            // The dialog cannot be dismissed with Back; its Cancel button is the only way out
            // during the request.
            progressDialog.SetCancelable(false);
            // Credentials are read before the await so later edits cannot change what is sent.
            string username = etLogin.Text;
            string password = etPassword.Text;
            // Cancel clears pending async work and logs out, so any token the request produces is
            // not kept.
            progressDialog.SetButton(GetString(Resource.String.DialogCancelButton), (sender, e) => { ClearAsyncOperations();AuthorizationManager.Logout(); });
            progressDialog.Show();
            
            var taskresult = await AuthorizationManager.GetTokenTaskAsync(cts.Token, username, password, (Activity.Application as GuiApp).GetDeviceId(Activity), 0);

            // The cancellation path unlocks the form and returns before Dismiss and before any
            // settings or services are touched.
            if (cts.Token.IsCancellationRequested)
            {
                ReadOnlyLogin(false);
                return;
            }
            progressDialog.Dismiss();

            if (taskresult.Error == null)
            {
                // Settings are written only after a successful login, so a failed attempt never
                // overwrites the saved choices.
                SettingsManager.localSettings
                .PutValue("Remember", cbRemember.Checked)
                .PutValue("Autologin", cbAutologin.Checked)
                .PutValue("Login", etLogin.Text)
                .Commit();
                var i = new Intent(Activity.ApplicationContext, typeof(PeriodicTasksService));
                i.SetAction(PeriodicTasksService.ACTION_RENEW_TOKEN);
                // The renew action carries the login, password and current token as extras for the
                // service to use.
                i.PutExtra(PeriodicTasksService.EXTRA_LOGIN, etLogin.Text);
                i.PutExtra(PeriodicTasksService.EXTRA_PASSWORD, etPassword.Text);
                i.PutExtra(PeriodicTasksService.EXTRA_TOKEN, AuthorizationManager.authToken.Value);
                Activity.StartService(i);
                i = new Intent(Activity.ApplicationContext, typeof(PeriodicTasksService));
                i.SetAction(PeriodicTasksService.ACTION_UPDATE_ACCOUNT_INFO);
                Activity.StartService(i);
                i = new Intent(Activity.ApplicationContext, typeof(PeriodicTasksService));
                i.SetAction(PeriodicTasksService.ACTION_CHECK_NOTIFICATIONS);
                Activity.StartService(i);
                // Leaves the authorization screen once the background work has been started.
                Activity.OnBackPressed();
            }
            else if (taskresult.Error.ErrorType == Core.DL.CallError.ErrorTypes.API)
            {
                // Codes 0x02, 0x03 and 700 clear the password and show a fixed message; 0x07 with
                // message "51" opens registration; anything else shows the error itself.
                switch (taskresult.Error.Code)
                {
                    case 0x02:
                        etPassword.Text = "";
                        (Activity as ErrorDialogActivity).ShowErrorDetails(Resource.String.ErrorTitle, GetString(Resource.String.WrongLoginOrPassword));
                        break;
                    case 0x03:
                        etPassword.Text = "";
                        (Activity as ErrorDialogActivity).ShowErrorDetails(Resource.String.ErrorTitle, GetString(Resource.String.PasswordOutdated));
                        break;
                    case 700:
                        etPassword.Text = "";
                        (Activity as ErrorDialogActivity).ShowErrorDetails(Resource.String.ErrorTitle, GetString(Resource.String.PasswordIsNotCorrect));
                        break;
                    case 0x07:
                        // Info?.Id passes null to OnRegistrationNeeded when the result has no
                        // Info.
                        if (taskresult.Error.Message == "51")
                            (Activity as IRegistration).OnRegistrationNeeded(taskresult.Info?.Id);
                        else
                            (Activity as ErrorDialogActivity).ShowErrorDetails(Resource.String.ErrorTitle, taskresult.Error);
                        break;
                    default:
                        (Activity as ErrorDialogActivity).ShowErrorDetails(Resource.String.ErrorTitle, taskresult.Error);
                        break;
                }
            }
            else
            {
                (Activity as ErrorDialogActivity).ShowErrorDetails(Resource.String.ErrorTitle, taskresult.Error, async () => await DoLogin());
            }
            // Reached on every outcome except cancellation, including the non-API branch whose
            // retry callback runs DoLogin again from the start.
            ReadOnlyLogin(false);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.AuthorizationOptions, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override void OnAttach(Context context)
        {
            // The checks run before base.OnAttach, so a host missing either interface fails at
            // attach time instead of at a later click.
            if (!(context is IPasswordRecovering))
                throw new NotImplementedException($"{context.GetType().Name} should implement IRecoverPass");
            if (!(context is IRegistration))
                throw new NotImplementedException($"{context.GetType().Name} should implement IRegistration");
            base.OnAttach(context);
        }
    }
}
