/*
 * Builds GET requests that fetch notifications and mark one as read; both pass the escaped access
 * token in the query.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Core.BL.Managers;

namespace Core.DL
{
	public class NotificationsSource : BaseSource
	{

		#region Notifications

		public Task<ApiCallCompletedEventArgs> GetNotificationsTask(CancellationToken token, string accessToken, string langIso3)
		{
			// AccessToken is appended as its own placeholder and then filled with the escaped
			// token.
			string url = API_URI + API_METHOD_GET_NOTIFICATIONS + "&AccessToken={0}";
			url = string.Format(url, Uri.EscapeDataString(accessToken));
			url += GetLangUrlParam(langIso3);

			#region Test 

			if (TEST == true)
				url += TestString;

			#endregion

			return GetApiRequestTask(
				url,
				token);
		}

		public Task<ApiCallCompletedEventArgs> NotificationReadedTask(CancellationToken token, string accessToken, long id)
		{
			// The notification id follows the escaped token. Unlike GetNotificationsTask, this
			// request adds no language parameter.
			string url = API_URI + API_METHOD_MARK_NOTIFICATION_READED + "&AccessToken={0}&NotifyID={1}";
			url = string.Format(url, Uri.EscapeDataString(accessToken), id);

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
