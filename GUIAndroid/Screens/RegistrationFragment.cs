/*
 * Shows a registration form fetched from AuthorizationManager, builds it into the formLayout view
 * through a CommonFormBuilder, and submits it through that builder. The form is fetched in
 * OnResume only while _formBuilder is still null, so the submit handler and the SMS request both
 * depend on a form having been built first. A submit result can replace the form with a next form,
 * tell the host activity that registration is done, or show errors and scroll to the first invalid
 * row. The host activity is cast to IRegistration, ErrorDialogActivity and AuthorizationScreen,
 * and OnAttach enforces only the first of these.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Core.BL;
using static Core.BL.CommonForm;
using Core.BL.Managers;
using Java.Lang;
using Object = System.Object;

namespace GUIAndroid.Screens
{
    [Activity(Label = "", LaunchMode = LaunchMode.SingleTask, WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden)]
    public class RegistrationFragment : RefreshableFragment, CommonFormBuilder.IFormActionsListener
    {
        /// <summary>
        /// Key for the optional user id in Arguments; the key is absent when no id was given.
        /// </summary>
        private const string UID = "uid";
        private Button _registerButton;
        private TextView _generalError;
        private CommonFormBuilder _formBuilder;
        private NestedScrollView _root;
        private long? _uid;

        /// <summary>
        /// The Bundle from the initializer is replaced inside With, so the key is written only for
        /// a non-null uid; OnCreate uses ContainsKey to tell null apart from a real value.
        /// </summary>
        public static RegistrationFragment NewInstance(long? uid)
        {
            return new RegistrationFragment
                       {
                           Arguments = new Bundle()
                       }.With(p => { p.Arguments = new Bundle(); if (uid != null) p.Arguments.PutLong(UID, (long) uid); });
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without the key _uid stays null, and null is passed on as-is to
            // GetRegistrationFormTaskAsync.
            if (Arguments.ContainsKey(UID)) _uid = Arguments.GetLong(UID);
            // Needed so that OnCreateOptionsMenu is called and the refresh menu gets inflated.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.layRegistrationFragment, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            _registerButton = view.FindViewById<Button>(Resource.Id.btnRegister);
            _generalError = view.FindViewById<TextView>(Resource.Id.generalErrorTextView);
            _root = view.FindViewById<NestedScrollView>(Resource.Id.rootView);
            _registerButton.Click += DoRegistration;
        }

        /// <summary>
        /// Disables the button and shows a modal progress dialog while the builder submits, then
        /// handles three outcomes: an error from the call, success, or failure with per-field
        /// messages. The finally block disposes the dialog on every path, including the early
        /// return.
        /// </summary>
        protected async void DoRegistration(object sender, EventArgs e)
        {
            Android.App.ProgressDialog progressDialog = null;
            try
            {
                _registerButton.Enabled = false;
                progressDialog = ProgressDialog.Show(Context, GetString(Resource.String.registration_label), GetString(Resource.String.please_wait_label), true);
                var portalRes = await _formBuilder.SubmitForm(System.Threading.CancellationToken.None);
                // If the fragment was detached during the await, this returns before any view or
                // the host activity is touched.
                if (!this.IsAdded) return;

                progressDialog.Dismiss();
                if (portalRes.Error == null)
                {
                    if (portalRes.Succeeded)
                    {
                        // A successful result that carries a next form replaces the current
                        // builder with a new one; without one, the host activity finishes
                        // registration.
                        if (portalRes.NextForm != null)
                            CreateForm(portalRes.NextForm.PaymentForm);
                        else
                            (Activity as IRegistration).RegistrationDone();
                    }
                    else
                    {
                        // A failed result can still bring a replacement form, and it is built
                        // before errors are applied so that FirstInvalidRow reads the new builder.
                        if (portalRes.NextForm != null)
                            CreateForm(portalRes.NextForm.PaymentForm);
                        if (portalRes.ErrorMessages.ContainsKey(PaymentSystemsConstants.GENERAL_ERROR_KEY))
                            ShowGeneralError(portalRes.ErrorMessages[PaymentSystemsConstants.GENERAL_ERROR_KEY]);
                        else
                            HideGeneralError();
                        var invalidRow = _formBuilder.FirstInvalidRow;
                        if (invalidRow != null)
                        {
                            invalidRow.RequestFocus();
                            // An empty Rect in the row's own coordinates asks the scroll view to
                            // bring the row's top into view, and true makes the scroll immediate.
                            _root.RequestChildRectangleOnScreen(invalidRow, new Rect(), true);
                        }
                    }
                }
                else
                {
                    (Activity as ErrorDialogActivity).ShowErrorDetails(Resource.String.error_common, portalRes.Error);
                }

                // Every unsuccessful result, including one with a call error, makes the builder
                // reload its captchas before the user retries.
                if (!portalRes.Succeeded) await _formBuilder.ReloadAllChaptchas();

                // The button becomes clickable again only when the builder reports that the
                // current values are valid.
                _registerButton.Enabled = _formBuilder.IsValid;
            }
            finally
            {
                if (progressDialog != null) progressDialog.Dispose();
            }
        }

        /// <summary>
        /// Resets the inline error view and builds a fresh CommonFormBuilder in formLayout, passing
        /// this fragment as listener so that button rows reach OnButtonClicked.
        /// </summary>
        protected void CreateForm(CommonForm form)
        {
            _generalError.Text = "";
            // Text was just emptied, so this always resolves to Gone here.
            _generalError.Visibility = string.IsNullOrWhiteSpace(_generalError.Text) ? ViewStates.Gone : ViewStates.Visible;

            // When any row holds the club-code parameter, that parameter is set to 1 before the
            // builder is created, so the form opens with that value.
            var myClubRow = form.Rows.Where(a => a.ContainsParam(PaymentSystemsConstants.USER_MYCLUB_CODE)).FirstOrDefault();
            if (myClubRow != null)
                form.SetParamValue(PaymentSystemsConstants.USER_MYCLUB_CODE, 1);

            _formBuilder = new CommonFormBuilder(form, PaymentSystemsConstants.GENERAL_ERROR_KEY, Context, View.FindViewById<LinearLayout>(Resource.Id.formLayout));
            _formBuilder.CreateForm(this);
            _formBuilder.ParamChanged += _formBuilderParamChanged;
        }

        /// <summary>
        /// Runs on every parameter change: it re-checks validity for the register button and shows
        /// the promo row only while the club-code value equals USER_MYCLUB_ENABLED.
        /// </summary>
        private void _formBuilderParamChanged(object arg1, string arg2)
        {
            _registerButton.Enabled = _formBuilder.IsValid;
            var val = _formBuilder.Values.Where(p => p.Key == PaymentSystemsConstants.USER_MYCLUB_CODE).FirstOrDefault();
            _formBuilder.SetRowVisibility(PaymentSystemsConstants.USER_MYCLUB_PROMO, val.Value == PaymentSystemsConstants.USER_MYCLUB_ENABLED);
        }

        public override void OnResume()
        {
            base.OnResume();
            ((Activity as AuthorizationScreen)).SetTitle(Resource.String.registration_title);
            SetAnalyticsScreen(GoogleAnalyticsScreenNames.Registration);
            // Fetches only when no form exists yet, so coming back to the screen keeps the values
            // already entered.
            if (_formBuilder == null) Activity.RunOnUiThread(async () => await GetForm());
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        /// <summary>
        /// Loads the registration form, builds it or shows an error, and returns false only when
        /// the fragment was detached during the fetch. Each token is added to ctsList while its
        /// await is pending, so pending work can be cancelled through that list.
        /// </summary>
        protected async System.Threading.Tasks.Task<bool> GetForm(bool addDelay = false)
        {
            ShowLoading();

            var cts = new System.Threading.CancellationTokenSource().With(p => ctsList.Add(p));
            View.FindViewById<TextView>(Resource.Id.messageTextView).Visibility = ViewStates.Gone;
            AdjustRefreshMenuItem();
            var res = await AuthorizationManager.GetRegistrationFormTaskAsync(_uid, cts.Token);
            if (!this.IsAdded) return false;
            ctsList.Remove(cts);

            AdjustRefreshMenuItem();
            HideLoading();
            HideGeneralError();
            // Stays disabled until a parameter change reports a valid form.
            _registerButton.Enabled = false;
            if (res.Error == null)
            {
                if (res.PaymentForm != null)
                    CreateForm(res.PaymentForm);
                else
                    ShowGeneralError(Resource.String.error_form_loading);
            }
            else
            {
                (Activity as ErrorDialogActivity).ShowErrorDetails(Resource.String.error_common, res.Error);
            }
            // With addDelay the refresh item stays locked for 3000 ms; cancelling the token ends
            // the wait early, and the cancellation exception is swallowed.
            if (addDelay)
            {
                LockRefreshItem(true);
                cts = new System.Threading.CancellationTokenSource().With(p => ctsList.Add(p));
                try { await System.Threading.Tasks.Task.Delay(3000, cts.Token); }
                catch (System.OperationCanceledException) { }
                ctsList.Remove(cts);
                LockRefreshItem(false);
            }
            return true;
        }

        protected void ShowGeneralError(int errorId)
        {
            string value = GetString(errorId);
            // A missing or empty resource string leaves the message view untouched.
            if (string.IsNullOrEmpty(value)) return;
            ShowGeneralError(value);
        }

        protected void ShowGeneralError(string error)
        {
            // The using block disposes the managed wrapper returned by FindViewById once the text
            // and visibility are set.
            using (var errorTv = View.FindViewById<TextView>(Resource.Id.messageTextView))
            {
                if (errorTv != null)
                {
                    errorTv.Text = error;
                    errorTv.Visibility = ViewStates.Visible;
                }
            }
        }

        protected void HideGeneralError()
        {
            using (var errorTv = View.FindViewById<TextView>(Resource.Id.messageTextView))
            {
                if (errorTv != null)
                {
                    errorTv.Visibility = ViewStates.Gone;
                }
            }
        }


        /// <summary>
        /// Requests an SMS code through the builder and reports a call error, a failure message, or
        /// the sms_success string.
        /// </summary>
        async void GetSmsCode()
        {
            ProgressDialog progressDialog = null;
            try
            {
                progressDialog = ProgressDialog.Show(Context, GetString(Resource.String.please_wait_label), "", true);

                PaymentSystemsManager.GetSmsOperationEventArgs res = await _formBuilder.GetSmsCode(System.Threading.CancellationToken.None);

                progressDialog.Dismiss();

                if (res.Error != null)
                {
                    (Activity as ErrorDialogActivity).ShowErrorDetails(Resource.String.error_common, res.Error);
                }
                else if (!res.Succeeded)
                {
                    // A failure that has no message shows nothing to the user.
                    if (!string.IsNullOrEmpty(res.ErrorMessage))
                        (Activity as ErrorDialogActivity).ShowErrorDetails(res.ErrorMessage, "");
                }
                else
                    (Activity as ErrorDialogActivity).ShowError(Resource.String.sms_success);
            }
            finally
            {
                if (progressDialog != null) progressDialog.Dispose();
            }
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.refresh, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // Fails at attach time if the host lacks IRegistration, which the submit handler needs
            // for RegistrationDone.
            if (!(context is IRegistration)) throw new NotImplementedException("Fragment must be attached to activity which implement IRegistration");
        }

        /// <summary>
        /// Any button item from the builder starts an SMS code request, whatever the item is.
        /// </summary>
        public void OnButtonClicked(ButtonItem item)
        {
            Activity.RunOnUiThread(GetSmsCode);
        }
    }
}
