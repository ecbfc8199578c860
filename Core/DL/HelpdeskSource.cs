/*
 * Builds the helpdesk chat requests: adding and listing messages, authorizing, calling operators,
 * sending mail, requesting history and closing a dialog. Each method starts from
 * GetHelpdeskBaseUrl and fills the placeholders in its method constant. It then appends the
 * language parameter and, in test mode, TestString. Finally it sends either form values by POST or
 * the bare URL by GET. Message text always travels in a POST body and never in the URL.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Core.BL.Managers;

namespace Core.DL
{
	public class HelpdeskSource : BaseSource
	{
		protected string GetHelpdeskBaseUrl()
		{
			if (string.IsNullOrEmpty(SettingsManager.CurrentUserSettings.HostHelpdesk))
			{
				string url = SettingsManager.localSettings.GetString("HelpdeskHost", null);

				if (!string.IsNullOrEmpty(url))
					return "https://" + url + "/api/v1";
				else
					return "https://hotchat.beltetrahelp.com/api/v1";
			}
			else
				return "https://" + SettingsManager.CurrentUserSettings.HostHelpdesk + "/api/v1";
		}

		#region Helpdesk

		public Task<ApiCallCompletedEventArgs> AddMessageTask(CancellationToken token,
			long id, long accessToken, string message, long timestamp, string deviceId, string langIso3)
		{
			string url = GetHelpdeskBaseUrl() + API_METHOD_ADD_MESSAGE;

			// Placeholders are filled in the order id, access token, device id. The token and the
			// device id are escaped; the numeric id is not.
			url = string.Format(
					url,
					id,
					Uri.EscapeDataString(accessToken.ToString()),
					Uri.EscapeDataString(deviceId)
				);
			// The timestamp is added through GetModifyDateParam, before the language parameter.
			url += GetModifyDateParam(timestamp);
			url += GetLangUrlParam(langIso3);

			var values = new List<KeyValuePair<string, string>>();
			values.Add(new KeyValuePair<string, string>("Message", message));

			#region Test 

			if (TEST == true)
				url += TestString;

			#endregion

			return PostApiRequestTask(
				url,
				values,
				token);
		}

		public Task<ApiCallCompletedEventArgs> ListMessagesTask(CancellationToken token,
			long id, long accessToken, long md, string deviceId, string langIso3)
		{
			string url = GetHelpdeskBaseUrl() + API_METHOD_LIST_MESSAGES;

			url = string.Format(
					url,
					id,
					Uri.EscapeDataString(accessToken.ToString()),
					Uri.EscapeDataString(deviceId)
				);
			// md is passed through GetModifyDateParam in the same way as the timestamp in
			// AddMessageTask.
			url += GetModifyDateParam(md);
			url += GetLangUrlParam(langIso3);

			#region Test 

			if (TEST == true)
				url += TestString;

			#endregion

			return GetApiRequestTask(
				url,
				token);
		}

		public Task<ApiCallCompletedEventArgs> AuthorizeTask(CancellationToken token,
			string login, long? uid, long group, string message, string deviceId, string langIso3)
		{
			var values = new List<KeyValuePair<string, string>>();

			string url = GetHelpdeskBaseUrl() + API_METHOD_AUTH;

			url = string.Format(
					url,
					Uri.EscapeDataString(login),
					group,
					Uri.EscapeDataString(deviceId)
				);
			// UserID is added only when uid has a value, so a null uid leaves the field out of the
			// form.
			if (uid.HasValue)
				values.Add(new KeyValuePair<string, string>("UserID", uid.ToString()));
			url += GetLangUrlParam(langIso3);

			// A null, empty or whitespace-only message is left out of the form rather than sent
			// blank.
			if (!string.IsNullOrWhiteSpace(message))
				values.Add(new KeyValuePair<string, string>("Message", message));

			#region Test 

			if (TEST == true)
				url += TestString;

			#endregion

			return PostApiRequestTask(
					url,
					values,
					token);
		}

		public Task<ApiCallCompletedEventArgs> CallOperatorsTask(CancellationToken token, string deviceId, string langIso3)
		{
			string url = GetHelpdeskBaseUrl() + API_METHOD_CALL_OPERATOR;

			url = string.Format(url, Uri.EscapeDataString(deviceId));
			url += GetLangUrlParam(langIso3);

			#region Test 

			if (TEST == true)
				url += TestString;

			#endregion

			return GetApiRequestTask(
				url,
				token);
		}

		public Task<ApiCallCompletedEventArgs> SendMailTask(CancellationToken token,
			string message, string email, string username, long group, long? uid, string deviceId, string langIso3)
		{
			string url = GetHelpdeskBaseUrl() + API_METHOD_SEND_MAIL;

			// Here the placeholders take the group and then the device id. Message, Email and Name
			// are always added to the form values, whatever their content.
			url = string.Format(
					url,
					group,
					Uri.EscapeDataString(deviceId));
			url += GetLangUrlParam(langIso3);

			var values = new List<KeyValuePair<string, string>>();
			values.Add(new KeyValuePair<string, string>("Message", message));
			values.Add(new KeyValuePair<string, string>("Email", email));
			values.Add(new KeyValuePair<string, string>("Name", username));

			if (uid.HasValue)
				values.Add(new KeyValuePair<string, string>("UserID", uid.ToString()));

			#region Test 

			if (TEST == true)
				url += TestString;

			#endregion

			return PostApiRequestTask(
				url,
				values,
				token);
		}

		public Task<ApiCallCompletedEventArgs> HistoryRequestTask(CancellationToken token,
			long id, long accessToken, string email, string deviceId, string langIso3)
		{
			var values = new List<KeyValuePair<string, string>>();

			string url = GetHelpdeskBaseUrl() + API_METHOD_HISTORY;

			// Placeholders take the id, the access token and the device id; the email travels in
			// the POST body.
			url = string.Format(url, id, accessToken, Uri.EscapeDataString(deviceId));
			url += GetLangUrlParam(langIso3);

			values.Add(new KeyValuePair<string, string>("Email", email));

			#region Test 

			if (TEST == true)
				url += TestString;

			#endregion

			return PostApiRequestTask(
					url,
					values,
					token);
		}

		public Task<ApiCallCompletedEventArgs> CloseDialogTask(CancellationToken token,
			long id, long accessToken, string deviceId, string langIso3)
		{
			string url = GetHelpdeskBaseUrl() + API_METHOD_CLOSE_SESSION;

			// Uses the same placeholder order as HistoryRequestTask, but is sent as a GET with no
			// body.
			url = string.Format(url, id, accessToken, Uri.EscapeDataString(deviceId));
			url += GetLangUrlParam(langIso3);

			#region Test 

			if (TEST == true)
				url += TestString;

			#endregion

			return GetApiRequestTask(
					url,
					token);
		}

		#endregion
	}
}
