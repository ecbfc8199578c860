/*
 * Lets a user send a first helpdesk message together with a phone number and an optional group,
 * and so authorize for online helpdesk chat. OnCreateView wires the inputs, restores the last
 * phone number and fills the group spinner from HelpdeskManager.Groups. The send button stores the
 * phone number, then SendMessage runs DoAuthorizeTask. That method registers a cancellation source
 * in ctsList around HelpdeskManager.AuthorizeTaskAsync. On success the hosting activity is told
 * through IHelpdeskAuthorizationListener, which OnAttach requires the activity to implement.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Core.BL.Managers;
using GUIAndroid.Adapters;
using System.Linq;

namespace GUIAndroid.Screens {
    public class OnlineAuthorizationHelpdeskFragment : CommonHelpdeskFragment
    {
        private EditText phoneTextEdt;
        private EditText textEdt;
        private Spinner groupIdSpinner;
        /// <summary>
        /// Holds the Id of the chosen helpdesk group. It stays zero until the spinner raises
        /// ItemSelected, including when no groups exist.
        /// </summary>
        private long groupId;

        public OnlineAuthorizationHelpdeskFragment () { }
            
        public override void OnResume()
        {
            base.OnResume ();

            this.SetAnalyticsScreen (GetString(Resource.String.GoogleAnalytics_HelpdeskOnlineMessage));
        }

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = inflater.Inflate(Resource.Layout.FragmentHelpdeskOnline, container, false);

            this.phoneTextEdt = view.FindViewById<EditText> (Resource.Id.HelpdeskPhoneEdt);

            // Both edits re-run Buttons on every change, so the send button follows the current
            // text.
            this.phoneTextEdt.AfterTextChanged += (a, q) => 
                {
                    Buttons();
                };

            this.textEdt = view.FindViewById<EditText> (Resource.Id.HelpdeskTextEdt);

            this.textEdt.AfterTextChanged += (a, q) => 
                {
                    Buttons();
                };

            this.btnSend = view.FindViewById<Button> (Resource.Id.btnSend);

            this.btnSend.Click += async (a, q) => 
                {
                    var phone = this.phoneTextEdt.Text;
                    if (GUIAndroid.AppHelpers.Settings.LastUsedPhoneNumberOnHelpdesk != phone)
                    {
                        GUIAndroid.AppHelpers.Settings.LastUsedPhoneNumberOnHelpdesk = phone;
                    }

                    await this.SendMessage ();
                };

            groupIdSpinner = view.FindViewById<Spinner> (Resource.Id.HelpdeskGroupSpinner);

            var groupIdSpinnerText = view.FindViewById<TextView> (Resource.Id.HelpdeskGroupSpinnerText);

            if (HelpdeskManager.Groups != null && HelpdeskManager.Groups.Count > 0) {
                var adapter = new ArrayAdapter<string> (Android.App.Application.Context, Resource.Layout.SpinnerItem, HelpdeskManager.Groups.Select (a => a.Name).ToArray ());

                adapter.SetDropDownViewResource (Resource.Layout.SpinnerDropdownItem);

                groupIdSpinner.Adapter = adapter;

                groupIdSpinner.ItemSelected += (a, q) => {
                    // The adapter lists names in the same order as Groups, and ArrayAdapter
                    // reports the position as the item id. Picking the third name gives Id 2, so
                    // Groups[2].Id is stored.
                    this.groupId = HelpdeskManager.Groups[(int)q.Id].Id;
                };

                groupIdSpinnerText.Visibility = ViewStates.Visible;
            } else {
                // Only the label is hidden when there are no groups. The spinner stays with no
                // adapter, and groupId keeps its default.
                groupIdSpinnerText.Visibility = ViewStates.Gone;
            }

            this.phoneTextEdt.Text = GUIAndroid.AppHelpers.Settings.LastUsedPhoneNumberOnHelpdesk;

            // Buttons runs here even when the prefilled phone number leaves the text unchanged, so
            // the initial button state is right.
            this.Buttons ();

            return view;
        }

        private void Buttons()
        {
            // Both fields must hold something other than whitespace. A phone of "  " or an empty
            // message keeps sending disabled.
            this.btnSend.Enabled = !String.IsNullOrWhiteSpace (this.phoneTextEdt.Text) && !String.IsNullOrWhiteSpace (this.textEdt.Text);
        }

        private async Task<HelpdeskManager.AuthorizeCompletedEventArgs> DoAuthorizeTask()
        {
            // Returns null when an earlier operation was still running (it is cancelled instead);
            // SendMessage then takes the success branch because e is null.
            if ( !this.ClearAsyncOperations() )
            {
                var cts = new CancellationTokenSource();
                var token = cts.Token;
                // The source is registered in ctsList before the request, and the refresh menu
                // item is adjusted. Other code can then see and cancel the running operation.
                ctsList.Add(cts);
                this.AdjustRefreshMenuItem();

                // An account id is sent only when the user is already authorized; otherwise null
                // is passed.
                var result = await HelpdeskManager.AuthorizeTaskAsync(token, this.phoneTextEdt.Text, (AuthorizationManager.IsAuthorized) ? (long?)AuthorizationManager.accountInfo.Id : null, this.groupId, this.textEdt.Text, Core.DL.LanguageMapper.CurrentLanguage);

                // A cancelled source is not removed here, so it stays in ctsList.
                if (!token.IsCancellationRequested)
                {
                    this.ctsList.Remove(cts);
                }
                this.AdjustRefreshMenuItem();

                return result;
            }
            return null;
        }

        private async Task<HelpdeskManager.AddMessageCompletedEventArgs> DoAddMessageTask()
        {
            if ( this.ClearAsyncOperations() )
            {
                var cts = new CancellationTokenSource();
                var token = cts.Token;
                ctsList.Add(cts);
                this.AdjustRefreshMenuItem();

                var result = await HelpdeskManager.AddMessageTaskAsync(System.Threading.CancellationToken.None, this.textEdt.Text, Core.DL.LanguageMapper.CurrentLanguage);

                if (!token.IsCancellationRequested)
                {
                    this.ctsList.Remove(cts);
                }
                this.AdjustRefreshMenuItem();

                return result;
            }
            return null;
        }

        protected async Task SendMessage()
        {
            this.textEdt.Enabled = false;
            this.phoneTextEdt.Enabled = false;
            this.btnSend.Enabled = false;

            HelpdeskManager.AuthorizeCompletedEventArgs e = await this.DoAuthorizeTask();
            // Any result without an Error, including null, is treated as success and reported to
            // the activity.
            if (e != null && e.Error != null)
            {
                ((SlidingMenuActivity)this.Activity).ShowErrorDetails(Resource.String.Helpdesk_NewMessage_Error,
                    e.Error, null);
            }
            else {
                (this.Activity as IHelpdeskAuthorizationListener).AuthorizationCompleted ();
            }

            this.textEdt.Enabled = true;
            this.phoneTextEdt.Enabled = true;
            this.btnSend.Enabled = true;

            return;
        }

        public override void OnAttach(Android.Content.Context context) {
            base.OnAttach (context);

            // SendMessage casts the activity to IHelpdeskAuthorizationListener. Rejecting other
            // contexts at attach time makes that cast valid later.
            if (!(context is Screens.IHelpdeskAuthorizationListener)) {
                throw new NotImplementedException ("Attaching context must implement Screens.IHelpdeskAuthorizationListener");
            }
        }
    }
}
