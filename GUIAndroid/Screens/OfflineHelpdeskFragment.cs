/*
 * Collects a name, email and message for an offline helpdesk request and sends them through
 * HelpdeskManager. OnCreateView fills in name and email from local settings and hooks text-change
 * handlers that decide whether Send is enabled. A click first saves any changed name or email,
 * then SendMessage locks the inputs, registers a cancellation source with the hosting
 * SlidingMenuActivity, awaits the send and, unless cancelled, either notifies the activity through
 * IHelpdeskOfflineMessageListener or shows the error. OnAttach refuses hosts that lack that
 * interface, and CommonHelpdeskFragment only carries the shared send button.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Android.OS;
using Android.Support.V4.App;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Content;

using Core.BL.Managers;
using Core.Utils;
using Core.DL;

namespace GUIAndroid.Screens
{
    public class CommonHelpdeskFragment : RefreshableFragment
    {
        /// <summary>
        /// Assigned in OfflineHelpdeskFragment.OnCreateView and null before it runs.
        /// </summary>
        protected Button btnSend;
    }

    public class OfflineHelpdeskFragment : CommonHelpdeskFragment
    {
        private EditText _edtName, _edtEmail, _edtMessage;

        public override void OnResume()
        {
            base.OnResume();
            SetAnalyticsScreen("/H_Helpdesk");
        }

		public override View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container,
        	Bundle savedInstanceState)
		{
        	View view = base.OnCreateView(inflater, container, savedInstanceState);
			view = inflater.Inflate(Resource.Layout.HelpDeskOffline, container, false);

			btnSend = view.FindViewById<Button>(Resource.Id.offlineHdSendButton);
			_edtName = view.FindViewById<EditText>(Resource.Id.offlineHdNameEdit);
			_edtEmail = view.FindViewById<EditText>(Resource.Id.offlineHdEmailEdit);
			_edtMessage = view.FindViewById<EditText>(Resource.Id.offlineHdMessageEdit);

			// Values saved by HandleSendClickedAsync on an earlier send; "" when none has been
			// stored yet.
			_edtName.Text = SettingsManager.localSettings.GetString(Constants.Keys.HdExternalName, "");
			_edtEmail.Text = SettingsManager.localSettings.GetString(Constants.Keys.HdExternalEmail, "");

			_edtName.AfterTextChanged += (a, g) => CheckForEnableSendMessageButton();
			_edtEmail.AfterTextChanged += (a, g) =>
			{
				// The colour is re-chosen after every edit, so it always reflects the current
				// text's validity.
				if (Utils.IsEmailValid(_edtEmail.Text))
				{
					_edtEmail.SetTextColor(Resources.GetColor(Resource.Color.clrStoped));
				}
				else
				{
					_edtEmail.SetTextColor(Resources.GetColor(Resource.Color.clrWhite));
				}

				CheckForEnableSendMessageButton();
			};

			_edtMessage.AfterTextChanged += (a, g) => CheckForEnableSendMessageButton();

			btnSend.Click += HandleSendClickedAsync;

    		// The prefill above ran before the handlers were attached, so this call sets the
    		// initial state; e.g. a saved name and email with an empty message leaves Send
    		// disabled.
    		CheckForEnableSendMessageButton();

			return view;
		}

		private void CheckForEnableSendMessageButton()
		{
			// All three must hold: a name of only spaces, an invalid email or a blank message
			// keeps Send disabled.
			btnSend.Enabled = !string.IsNullOrWhiteSpace(_edtName.Text) && Utils.IsEmailValid(_edtEmail.Text) &&
				!string.IsNullOrWhiteSpace(_edtMessage.Text);
		}


		protected async Task SendMessage()
		{
			var act = this.Activity as SlidingMenuActivity;

			// Nothing is sent while an earlier operation runs: ClearAsyncOperations cancels it instead.
			if (!act.ClearAsyncOperations())
			{
				// Locking every input keeps the text fixed and blocks a second send while the
				// request is awaited.
				_edtName.Enabled = _edtEmail.Enabled = _edtMessage.Enabled = btnSend.Enabled = false;

				var cts = new CancellationTokenSource();

				// Registering the source lets the activity cancel this send from
				// ClearAsyncOperations.
				act.AddCts(cts);
				var ct = cts.Token;

				// Trimmed the same way as the values HandleSendClickedAsync stores.
				var name = _edtName.Text.Trim();
				var email = _edtEmail.Text.Trim();
				var message = _edtMessage.Text.Trim();

				var senderId = (long)0;
				// Null when no user is authorized.
				long? accountId = AuthorizationManager.IsAuthorized ? AuthorizationManager.accountInfo.Id : new long?();
				var args = await HelpdeskManager.SendMailTaskAsync(ct, name, email, message, senderId, accountId, LanguageMapper.CurrentLanguage);

				if (!ct.IsCancellationRequested)
				{
					act.RemoveCts(cts);
				}
				// Runs whether or not the send was cancelled.
				act.AdjustRefreshMenuItem();

				// A cancelled send shows neither a success nor an error.
				if (!ct.IsCancellationRequested)
				{
					// Error is checked first; IsSent and SendError matter only when Error is null.
					if (args.Error == null)
					{
						if (args.IsSent)
						{
							// Only the message is cleared, so name and email stay filled for the
							// next request.
							_edtMessage.Text = "";

							(this.Activity as IHelpdeskOfflineMessageListener).MessageHasBeenSent();
						}
						else
						{
							act.ShowErrorDetails(Resource.String.error, args.SendError);
						}
					}
					else
					{
						act.ShowErrorDetails(Resource.String.error, args.Error);
					}
				}

				// Reached on success, failure and cancellation alike, so the form is always
				// unlocked again.
				_edtName.Enabled = _edtEmail.Enabled = true;
				_edtMessage.Enabled = true;
				btnSend.Enabled = true;
			}
		}


		public override void OnAttach(Context context)
		{
			base.OnAttach(context);

			// Checked at attach time because SendMessage later casts Activity to this interface.
			if (!(context is IHelpdeskOfflineMessageListener))
			{
				throw new NotImplementedException(GetString(Resource.String.error)); // activity has to implement IHelpdeskOfflineMessageListener in order to open the helpdesk form
			}
		}

		/// <summary>
		/// Settings are written before the send, so name and email are kept even if sending fails.
		/// </summary>
		private async void HandleSendClickedAsync(object sender, EventArgs e)
		{
			var name = _edtName.Text.Trim();
			var email = _edtEmail.Text.Trim();
			var settingsChanged = false;

			// Comparing with the stored value avoids writes when nothing changed; Commit then runs
			// at most once for both keys.
			if (name != SettingsManager.localSettings.GetString(Constants.Keys.HdExternalName, ""))
			{
				SettingsManager.localSettings.PutValue(Constants.Keys.HdExternalName, name);
				settingsChanged = true;
			}

			if (email != SettingsManager.localSettings.GetString(Constants.Keys.HdExternalEmail, ""))
			{
				SettingsManager.localSettings.PutValue(Constants.Keys.HdExternalEmail, email);
				settingsChanged = true;
			}

			if (settingsChanged)
			{
				SettingsManager.localSettings.Commit();
			}

			await SendMessage();
		}
	}
}
