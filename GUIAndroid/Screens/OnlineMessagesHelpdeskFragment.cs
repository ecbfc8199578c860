/*
 * Runs the helpdesk chat screen: it shows HelpdeskManager.Messages in a RecyclerView, sends new
 * messages, and reloads the list on a countdown. A one-second timer counts ticks, draws them as
 * the hosting SlidingMenuActivity's progress bar and reloads once the count passes exitLimit. Each
 * load or send stops the countdown and starts it again afterwards. While the screen is resumed,
 * the Helpdesk service is stopped and notification 1 is cancelled; on pause the service is started
 * again if the user is authorized. The options menu can refresh the list, close the dialog through
 * the host's IOnlineChatListener, or ask for the chat history by email.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using Core.BL.Managers;
using Core.Utils;
using Core.DL;
using GUIAndroidService;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;
using Utils = Core.Utils.Utils;

namespace GUIAndroid.Screens
{
	public class OnlineMessagesHelpdeskFragment : CommonHelpdeskFragment
	{
		private EditText txtMessage;
		private TextView helpdeskEmail;
		private RecyclerView messagesList;
		private RecyclerView.LayoutManager layoutManager;
		private IMenuItem exitItem;
		private HelpdeskMessagesAdapter messagesAdapter;
		private Timer exitTimer;
		/// <summary>
		/// Countdown tick count; the progress bar shows 10000 * exit / exitLimit, so with exitLimit
		/// 5 and exit 3 it shows 6000.
		/// </summary>
		private int exit;
		/// <summary>
		/// True only between OnResume and OnPause; while false, ticks still raise exit but do not
		/// draw progress or reload.
		/// </summary>
		private bool flagStop;
		/// <summary>
		/// Starts at 10 but OnResume sets it to 5, so a resumed screen reloads after about six
		/// ticks.
		/// </summary>
		private int exitLimit = 10;

		public OnlineMessagesHelpdeskFragment()
		{
			// The timer starts disabled and only runs once StartProgress enables it; its ticks
			// arrive off the UI thread.
			exitTimer = new Timer();
			exitTimer.Interval = 1000;
			exitTimer.Elapsed += ExitTimer_Elapsed;
			flagStop = false;
		}

		protected override async void HandleRefresh(object sender, EventArgs e)
		{
			// Reloads only when refresher.Clickable is false, but the pull-to-refresh spinner is
			// cleared in both cases.
			if (!refresher.Clickable)
				await ListMessages();
			refresher.Refreshing = false;
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.onlinemessageshelpdesklist, menu);
			refreshMenuItem = menu.FindItem(Resource.Id.deskmessageRefresh);
			base.OnCreateOptionsMenu(menu, inflater);
			exitItem = menu.FindItem(Resource.Id.helpdeskexit);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.deskmessageRefresh:
					((Activity)Activity).RunOnUiThread(async () => { await ListMessages(); });
					return true;
				case Resource.Id.helpdeskexit:
					AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
					builder.SetTitle(GetString(Resource.String.takeOffDialog));
					var dialog = builder.SetCancelable(false)
					.SetPositiveButton(GetString(Resource.String.dialogYesExit), delegate
					{
						// The close request is not awaited, so the host is told to close at once;
						// the cast cannot be null because OnAttach throws for hosts that are not
						// IOnlineChatListener.
						HelpdeskManager.CloseDialogTaskAsync(CancellationToken.None, LanguageMapper.CurrentLanguage);
						(Activity as IOnlineChatListener).CloseDialogRequested();
					}).SetNegativeButton(GetString(Resource.String.dialogCancelExit), delegate { })
					.Create();
					dialog.Show();
					return true;
				case Resource.Id.helpdeskwrite:
					var editText = new EditText(Activity);
					editText.Text = SettingsManager.localSettings.GetString("email", "");
					editText.InputType = Android.Text.InputTypes.TextVariationEmailAddress;
					editText.TextAlignment = TextAlignment.Center;

					var alert = new AlertDialog.Builder(Activity);
					alert.SetTitle(Resource.String.emailTitle);
					alert.SetMessage(Resource.String.emailMessage);
					alert.SetPositiveButton(GetString(Resource.String.dialogSendAgain), async (a, q) =>
					{
						// An invalid address closes the dialog without doing anything; a valid
						// trimmed address is saved as the new default before the history is
						// requested.
						if (!Utils.IsEmailValid(editText.Text.Trim()))
							return;

						SettingsManager.localSettings.PutValue("email", editText.Text.Trim()).Commit();
						var result = await HelpdeskManager.HistoryRequestTaskAsync(CancellationToken.None, editText.Text.Trim(), LanguageMapper.CurrentLanguage);
						// The fragment may have been detached while the request ran, so the toast
						// is shown only if an Activity is still attached.
						if (Activity != null)
						{
							Toast.MakeText(Activity, result.Error == null ? Resource.String.mailSended : Resource.String.mailNotSended, ToastLength.Short).Show();
						}
					}).SetNegativeButton(GetString(Android.Resource.String.Cancel), delegate { });

					var dialog2 = alert.Create();
					dialog2.SetView(editText);
					dialog2.Show();
					// Dialog buttons exist only after Show, so the Send button is looked up here;
					// its first state matches whether the prefilled email is valid.
					var alert_huevo = dialog2.GetButton((int)DialogButtonType.Positive);
					alert_huevo.Enabled = Utils.IsEmailValid(editText.Text);

					editText.AfterTextChanged += (s, e) =>
					{
						if (Utils.IsEmailValid(editText.Text))
						{
							editText.SetTextColor(Resources.GetColor(Resource.Color.black));
							alert_huevo.Enabled = true;
						}
						else
						{
							editText.SetTextColor(Resources.GetColor(Resource.Color.red));
							alert_huevo.Enabled = false;
						}
					};

					return true;
			}
			return base.OnOptionsItemSelected(item);
		}

		private void StopProgress()
		{
			if (Activity == null)
				return;

			(Activity as SlidingMenuActivity).SetSupportProgressBarVisibility(false);
			// Marks the countdown as finished and fills the bar; the timer is disabled so no tick
			// can start another reload.
			exit = exitLimit;
			exitTimer.Enabled = false;
			(Activity as SlidingMenuActivity).SetSupportProgress(10000);
		}

		private void StartProgress()
		{
			if (Activity == null)
				return;

			(Activity as SlidingMenuActivity).SetSupportProgressBarVisibility(true);
			// Resets the countdown to an empty bar and starts ticking again.
			exit = 0;
			exitTimer.Enabled = true;
			(Activity as SlidingMenuActivity).SetSupportProgress(exit);
		}

		public override async void OnResume()
		{
			base.OnResume();
			SetAnalyticsScreen("Helpdesk Online Messages");
			// Turns on tick handling before the first load, and sets the shorter interval that
			// applies while the screen is visible.
			flagStop = true;
			Activity.StopService(new Intent(Activity, typeof(Helpdesk)).AddCategory("onlineMessage"));
			((NotificationManager)Activity.GetSystemService(Context.NotificationService)).Cancel(1);
			exitLimit = 5;
			await ListMessages();
		}

		public override void OnPause()
		{
			base.OnPause();
			flagStop = false;
			StopProgress();
			// Background message checks are started again only for an authorized user.
			if (HelpdeskManager.IsAuthorized())
			{
				Activity.StartService(new Intent(Activity, typeof(Helpdesk)).AddCategory("onlineMessage"));
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			View view = inflater.Inflate(Resource.Layout.helpdeskonlinemessages, container, false);

			HasOptionsMenu = true;

			btnSend = view.FindViewById<Button>(Resource.Id.buttonSendAsk);
			txtMessage = view.FindViewById<EditText>(Resource.Id.helpdeskmessage);
			messagesList = view.FindViewById<RecyclerView>(Resource.Id.helpdeskmessageslist);
			helpdeskEmail = view.FindViewById<TextView>(Resource.Id.Email);

			layoutManager = new LinearLayoutManager(Context);
			messagesList.SetLayoutManager(layoutManager);

			// The adapter reads HelpdeskManager.Messages directly; this fragment only tells it to
			// redraw after a load or send succeeds.
			messagesAdapter = new HelpdeskMessagesAdapter(HelpdeskManager.Messages);
			messagesList.SetAdapter(messagesAdapter);

			helpdeskEmail.Text = HelpdeskManager.UserInfo.Username;

			txtMessage.AfterTextChanged += EditText_AfterTextChanged;
			btnSend.Click += SendButton_Click;

			CheckBtn();

			return view;
		}

		private void CheckBtn()
		{
			btnSend.Enabled = !string.IsNullOrWhiteSpace(txtMessage.Text);
		}

		private void EditText_AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
		{
			CheckBtn();
		}

		public async Task ListMessages()
		{
			try
			{
				// If ClearAsyncOperations returns true, nothing is loaded and the countdown is
				// left as it is.
				if (ClearAsyncOperations())
					return;

				// Stops the countdown during the load so timer ticks cannot start a second one.
				StopProgress();

				var source = new CancellationTokenSource();
				ctsList.Add(source);
				AdjustRefreshMenuItem();

				var result = await HelpdeskManager.ListMessagesTaskAsync(source.Token, LanguageMapper.CurrentLanguage);

				try
				{
					// The source is removed from ctsList only when it has not been cancelled.
					if (!source.Token.IsCancellationRequested)
					{
						ctsList.Remove(source);
					}

					AdjustRefreshMenuItem();

					if (!source.Token.IsCancellationRequested)
					{
						if (result.Error == null)
							messagesAdapter.NotifyDataSetChanged();
						else (Activity as SlidingMenuActivity).ShowErrorDetails(Resource.String.could_not_load_messages, result.Error, null);

						refresher.Refreshing = false;

						// After a load that was not cancelled, the refresh item stays locked for
						// three seconds; the finally block unlocks it even if something throws.
						LockRefreshItem(true);
						await Task.Delay(3000);
					}

					// The countdown restarts even after a cancelled load, so polling continues.
					StartProgress();
				}
				finally
				{
					LockRefreshItem(false);
				}
			}
			catch (Exception ex)
			{
				// Errors are only logged because callers such as Exit and OnResume are async void
				// and cannot observe them.
				LogAnalyticsException(ex);
			}
		}

		protected async Task SendMessage()
		{
			if (ClearAsyncOperations())
				return;

			// Input and button stay disabled until the send finishes, which blocks double sends.
			txtMessage.Enabled = false;
			btnSend.Enabled = false;

			var source = new CancellationTokenSource();
			var token = source.Token;

			ctsList.Add(source);

			AdjustRefreshMenuItem();

			var result = await HelpdeskManager.AddMessageTaskAsync(token, txtMessage.Text, LanguageMapper.CurrentLanguage);
			
			if (!token.IsCancellationRequested)
			{
				ctsList.Remove(source);
			}

			if (Activity == null)
				return;

			AdjustRefreshMenuItem();

			if (!token.IsCancellationRequested)
			{
				if (result.Error != null)
					(Activity as SlidingMenuActivity).ShowErrorDetails(Resource.String.could_not_send_message, result.Error, null);
				else
				{
					// Clearing the text raises AfterTextChanged, which disables the button again
					// through CheckBtn.
					txtMessage.Text = "";
					messagesAdapter.NotifyDataSetChanged();
				}
			}

			// Input is re-enabled on success and on error, but not when the fragment was detached.
			txtMessage.Enabled = true;
			CheckBtn();
		}

		public override void OnAttach(Context context)
		{
			base.OnAttach(context);
			// Any host that is not an IOnlineChatListener is rejected here, so later casts to it
			// are valid.
			if (!(context is IOnlineChatListener))
				throw new NotImplementedException();
		}

		private void ExitTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			if (Activity != null)
			{
				(Activity as SlidingMenuActivity).RunOnUiThread(() => Exit());
			}
		}

		private async void Exit()
		{
			// For example, with exitLimit 5, ticks 1 to 5 draw 2000 to 10000, and tick 6 resets
			// exit and reloads; the count goes up even while flagStop is false.
			exit = exit + 1;
			if (!flagStop)
				return;

			((SlidingMenuActivity)Activity).SetSupportProgress(10000 * exit / exitLimit);
			if (exit > exitLimit)
			{
				exit = 0;
				await ListMessages();
			}
		}

		private async void SendButton_Click(object sender, EventArgs e)
		{
			Core.Logging.Log("Helpdesk send message");
			// The countdown pauses during the send and starts from zero afterwards, delaying the
			// next automatic reload.
			StopProgress();
			await SendMessage();
			StartProgress();
		}
	}
}
