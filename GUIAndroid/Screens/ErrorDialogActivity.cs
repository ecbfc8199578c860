/*
 * A base Android activity that shows one error dialog at a time, keeps the last error text across
 * re-creation, and sends screen, event and exception tracking to an analytics service. Error
 * requests come in through the ShowErrorDetails overloads. The resource-id and CallError variants
 * resolve their text and pass it to the string version, which rebuilds the dialog only when the
 * text changes or no dialog is showing. The alertDialog field is shared by the show and hide
 * methods, OnStop and the dismiss handlers. OnCreate must run before CheckInternetConnection or
 * the CallError overload, because both use the connectivity manager it fetches.
 */
using System;
using Android.OS;
using Android.Content;
using Android.Support.V7.App;
using Android.Net;
using Core.BL.Managers;
using static Core.BL.CommonForm;
using System.Threading;

namespace GUIAndroid.Screens
{
	public class ErrorDialogActivity : AppCompatActivity
	{
		/// <summary>
		/// Holds the dialog currently on screen, or null when none is visible.
		/// </summary>
		protected AlertDialog alertDialog;
		/// <summary>
		/// The text and report of the last error shown; ShowErrorDetails compares against these to
		/// skip showing the same error twice, and they survive re-creation through the saved state
		/// bundle.
		/// </summary>
		protected string lastGeneralErrorDescription, lastDetailsErrorDescription, lastErrorReport;
		protected ConnectivityManager cm;

		public const string LAST_ACTIVITY_TIMESTAMP = "LAST_ACTIVITY_TIMESTAMP";

		protected override void OnResume()
		{
			base.OnResume();

			Android.Content.ISharedPreferences preferences = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(this);
			// Records when this screen last came to the foreground, stored as a long under
			// LAST_ACTIVITY_TIMESTAMP.
			preferences.Edit().PutLong(LAST_ACTIVITY_TIMESTAMP, Core.Utils.Utils.ConvertToUnixTimestamp(DateTime.UtcNow)).Apply();

			// This is checked on every resume, so a changed preference takes effect when the user
			// returns to the screen.
			if (preferences.GetBoolean("KEEP_SCREEN_ON", false))
				Window.AddFlags(Android.Views.WindowManagerFlags.KeepScreenOn);
			else
				Window.ClearFlags(Android.Views.WindowManagerFlags.KeepScreenOn);
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			cm = (ConnectivityManager)GetSystemService(Context.ConnectivityService);

			// Only the strings are restored, not the dialog, and alertDialog starts out null. A
			// later call with the same text therefore passes the duplicate check and shows the
			// dialog again.
			if (savedInstanceState != null)
			{
				lastGeneralErrorDescription = savedInstanceState.GetString("lastGeneralErrorDescription");
				lastDetailsErrorDescription = savedInstanceState.GetString("lastDetailsErrorDescription");

				lastErrorReport = savedInstanceState.GetString("errorReport");
			}
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			outState.PutString("lastGeneralErrorDescription", lastGeneralErrorDescription);
			outState.PutString("lastDetailsErrorDescription", lastDetailsErrorDescription);

			outState.PutString("errorReport", lastErrorReport);

			base.OnSaveInstanceState(outState);
		}

		protected override void OnStop()
		{
			base.OnStop();

			// Dismissing here keeps the dialog from outliving the visible activity. Clearing the
			// field lets the next ShowErrorDetails rebuild the dialog even when the text is the
			// same.
			if (alertDialog != null)
			{
				alertDialog.Dismiss();
				alertDialog = null;
			}
		}

		protected bool CheckInternetConnection(bool showNotification)
		{
			NetworkInfo[] netInfo = cm.GetAllNetworkInfo();

			bool internetIsConnected = false;
			// The loop stops at the first network that is connected or connecting. An empty array
			// leaves the result false.
			for (int i = 0; i < netInfo.Length && !internetIsConnected; i++)
				if (netInfo[i].IsConnectedOrConnecting)
					internetIsConnected = true;

			// The "" argument selects the (int, string) overload, so the message is the resource
			// text alone, with no details line and no report button.
			if (!internetIsConnected && showNotification)
				ShowErrorDetails(Resource.String.NoInternetConnectionException, "");

			return internetIsConnected;
		}

		internal void BuildErrorDialog(int errorTitleId)
		{
			using (AlertDialog.Builder builder = new AlertDialog.Builder(this))
			{
				// The empty handler means OK only closes the dialog.
				builder.SetTitle(errorTitleId).SetPositiveButton("OK", (sender, e) => { });

				alertDialog = builder.Create();
				AlertDialog shownDialog = alertDialog;
				// Clearing the field on dismiss, while it still holds this dialog, keeps alertDialog
				// null whenever no dialog is visible, which the duplicate check in ShowErrorDetails relies on.
				alertDialog.DismissEvent += (sender, e) => { if (alertDialog == shownDialog) alertDialog = null; };

				alertDialog.Show();
			}
		}

		public void ShowErrorDetails(string generalErrorDescription, string detailsErrorDescription, string errorReport = null, Action retryAction = null, bool suggestTorUsage = false)
		{
			// If all three strings match the last error and a dialog is visible, nothing happens.
			// A null report and an empty report count as different here.
			if (lastGeneralErrorDescription != generalErrorDescription ||
				lastDetailsErrorDescription != detailsErrorDescription ||
				lastErrorReport != errorReport || alertDialog == null)
			{
				// Any previous dialog is closed first so that only one error dialog is visible.
				HideErrorDetails();

				lastGeneralErrorDescription = generalErrorDescription;
				lastDetailsErrorDescription = detailsErrorDescription;
				lastErrorReport = errorReport;

				using (AlertDialog.Builder builder = new AlertDialog.Builder(this))
				{
					builder.SetTitle(Resource.String.ErrorTitle);

					// For example, "Failed" with details "Timeout" becomes "Failed:\nTimeout";
					// blank details show only "Failed".
					if (!String.IsNullOrWhiteSpace(detailsErrorDescription))
						builder.SetMessage(String.Format("{0}:\n{1}", generalErrorDescription, detailsErrorDescription));
					else
						builder.SetMessage(generalErrorDescription);

					// With a retry action, Retry is the positive button and OK the negative one.
					if (retryAction != null)
					{
						builder.SetPositiveButton(GetString(Resource.String.Retry), (sender, e) => { retryAction(); });
						builder.SetNegativeButton(GetString(Resource.String.OK), (sender, e) => { });
					}
					else
					{
						builder.SetNegativeButton(GetString(Resource.String.OK), (sender, e) => { });
					}

					// The report button appears only for a non-blank report, and its handler sends
					// the report with no cancellation.
					if (!String.IsNullOrWhiteSpace(errorReport))
						builder.SetNeutralButton(GetString(Resource.String.ErrorReporting), async (sender, e) => 
							{
								bool errorSent = await ErrorReportingManager.SendErrorReport(CancellationToken.None, errorReport);

								TriggerAnalyticsEvent(GAService.GAEventCategory.ErrorMessage, "OK with error report");
							});

					alertDialog = builder.Create();
					AlertDialog shownDialog = alertDialog;
					alertDialog.Show();
					// The handler is attached after Show, and clears the field while it still holds
					// this dialog so the next call to ShowErrorDetails treats it as gone and builds a new one.
					alertDialog.DismissEvent += (sender, e) =>
						{
							if (alertDialog == shownDialog)
								alertDialog = null;
							TriggerAnalyticsEvent(GAService.GAEventCategory.ErrorMessage, "OK with error report");
						};
					TriggerAnalyticsEvent(GAService.GAEventCategory.ErrorMessage, "Send error report");
				}
			}
		}

		public void ShowErrorDetails(int generalErrorDescriptionRes, int messageId, Action retryAction = null)
		{
			// Passing "" as the report means this overload never shows the report button.
			ShowErrorDetails(GetString(generalErrorDescriptionRes), GetString(messageId), "", retryAction);
		}

		public void ShowErrorDetails(int generalErrorDescriptionRes, string message, Action retryAction = null)
		{
			ShowErrorDetails(GetString(generalErrorDescriptionRes), message, "", retryAction);
		}

		public void ShowErrorDetails(int generalErrorDescriptionRes, Core.DL.CallError callError, Action retryAction = null)
		{
			ShowErrorDetails(GetString(generalErrorDescriptionRes), callError, retryAction);
		}

        public void ShowErrorDetails(string generalErrorDescription, Core.DL.CallError callError, Action retryAction = null)
		{
			string errorMessageFormat = "{0}\n{1}: {2}";

			// Each error type maps to its own detail text. An error type not listed in the switch
			// shows no dialog.
			switch (callError.ErrorType)
			{
				case Core.DL.CallError.ErrorTypes.Network:

					// A missing or disconnected active network is reported as no internet
					// connection, with no report attached.
					if (cm.ActiveNetworkInfo == null)
						ShowErrorDetails(generalErrorDescription, GetString(Resource.String.NoInternetConnectionException), "", retryAction);
					else if (!cm.ActiveNetworkInfo.IsConnected)
						ShowErrorDetails(generalErrorDescription, GetString(Resource.String.NoInternetConnectionException), "", retryAction);
					else
					{
						// Codes 2 and 3 get specific messages and set suggestTorUsage. Any other
						// code, for example 7, is formatted as "<network title>\n<code label>: 7"
						// and carries the call's error report.
						if (callError.Code == 2)
							ShowErrorDetails(generalErrorDescription, GetString(Resource.String.FailedToCallServerFailedDNSResolve), "", retryAction, true);
						else if (callError.Code == 3)
							ShowErrorDetails(generalErrorDescription, GetString(Resource.String.FailedToCallServerFailedConnection), "", retryAction, true);
						else
							ShowErrorDetails(generalErrorDescription, String.Format(errorMessageFormat, GetString(Resource.String.NetworkExceptionTitle), GetString(Resource.String.Code), callError.Code), callError.ErrorReport, retryAction);

						// This event is sent only when a network was active, so no-connection
						// failures are not tracked as server errors.
						TriggerAnalyticsEvent(GAService.GAEventCategory.NetworkFailure, "Server error");
					}
					break;

				case Core.DL.CallError.ErrorTypes.Parse:
					ShowErrorDetails(generalErrorDescription, String.Format(errorMessageFormat, GetString(Resource.String.ParsingExceptionTitle), GetString(Resource.String.Code), callError.Code), callError.ErrorReport, retryAction);
					break;
				case Core.DL.CallError.ErrorTypes.API:
					// Code 507 shows only the generic title plus the report. Code 600 shows the
					// region balance text and passes a null report, so no report button appears.
					if (callError.Code == 507)
						ShowErrorDetails(generalErrorDescription, GetString(Resource.String.ExceptionTitle), callError.ErrorReport, retryAction);
					else if (callError.Code == 600)
						ShowErrorDetails(generalErrorDescription, GetString(Resource.String.BalanceMaxRegion), null, retryAction);
					else
						ShowErrorDetails(generalErrorDescription, String.Format(errorMessageFormat, GetString(Resource.String.ExceptionTitle), GetString(Resource.String.Code), callError.Code), callError.ErrorReport, retryAction);
					break;
				case Core.DL.CallError.ErrorTypes.Unknown:
					ShowErrorDetails(generalErrorDescription, String.Format(errorMessageFormat, GetString(Resource.String.UnknownExceptionTitle), GetString(Resource.String.Code), callError.Code), callError.ErrorReport, retryAction);
					break;
				case Core.DL.CallError.ErrorTypes.BL:
					// No retryAction is passed for BL errors, so their dialog never offers Retry.
					ShowErrorDetails(generalErrorDescription, String.Format(errorMessageFormat, GetString(Resource.String.ErrorExecutingOperationTitle), GetString(Resource.String.Code), callError.Code), callError.ErrorReport);
					break;
			}
		}

		/// <summary>
		/// A short message from a string resource in a dialog of its own, with OK only.
		/// </summary>
		public void ShowError(int messageId)
		{
			// The resource id becomes the dialog title, and the dialog is stored in alertDialog
			// like those from ShowErrorDetails.
			BuildErrorDialog(messageId);
		}

		public void HideErrorDetails()
		{
			if (alertDialog != null)
			{
				alertDialog.Dismiss();
				alertDialog = null;
			}
		}

		public void SetAnalyticsScreen(string sScreenName)
		{
			// Analytics failures are caught and dropped so tracking cannot break the screen that
			// calls it.
			try
			{
				GAService.GetGASInstance().Track_App_Page(sScreenName);
			}
			catch (Exception ex) { }
		}

		public void TriggerAnalyticsEvent(string sCategory, string sEvent)
		{
			try
			{
				// Errors from looking up the instance or sending the event are both swallowed by
				// the catch.
				GAService.GetGASInstance().Track_App_Event(sCategory, sEvent);
			}
			catch (Exception ex) { }
		}

		public void LogAnalyticsException(Exception ex)
		{
			try
			{
				// Exceptions raised while reporting an exception are also swallowed, so this never
				// throws.
				GAService.GetGASInstance().Track_App_Exception(ex);
			}
			catch (Exception e) { }
		}
	}
}
