/*
 * Builds account-related API request URLs (operations, withdrawals, current and calculated bets,
 * withdrawal cancellation and a Cupis URL) and passes each to the inherited GetApiRequestTask,
 * tagged with a RequestType number. CheckIsAvailable uses that number to decide whether a request
 * may run. For the four paged listings it cancels the token source stored for that type and stores
 * a new one linked to the caller's token, so a newer call of the same type cancels the older one's
 * internal token. TicketInfo availability follows the inherited IsAvailable flag, which
 * LockAvailable clears.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.BL.Managers;

namespace Core.DL
{
	public class AccountOperationsSource : BaseSource
	{
		enum RequestType
		{
			Operations = 1,
			Withdrawals = 2,
			CurrentBets = 3,
			CalculatedBets = 4,
			CancelWithdraw = 5,
			TicketInfo = 6
		}

		/// <summary>
		/// Holds one token source per request type, keyed by the enum value. The initial sources
		/// exist so the first listing call has something to cancel and replace. The CancelWithdraw
		/// and TicketInfo entries are never replaced here.
		/// </summary>
		Dictionary<int, System.Threading.CancellationTokenSource> TokenCancels = new Dictionary<int, System.Threading.CancellationTokenSource>
		{
			{(int)RequestType.Operations, new System.Threading.CancellationTokenSource()},
			{(int)RequestType.Withdrawals, new System.Threading.CancellationTokenSource()},
			{(int)RequestType.CurrentBets, new System.Threading.CancellationTokenSource()},
			{(int)RequestType.CalculatedBets, new System.Threading.CancellationTokenSource()},
			{(int)RequestType.CancelWithdraw, new System.Threading.CancellationTokenSource()},
			{(int)RequestType.TicketInfo, new System.Threading.CancellationTokenSource()}
		};

		public override bool CheckIsAvailable(int iRequsetType, System.Threading.CancellationToken ExternalToken, out System.Threading.CancellationToken InternalToken)
		{
			bool result = base.CheckIsAvailable(iRequsetType, ExternalToken, out InternalToken);

			// Numbers outside the enum are always allowed and the base result is ignored, so a
			// request type of 7 returns true.
			if (!Enum.IsDefined(typeof(RequestType), iRequsetType))
				return true; //проверяем переданный тип запроса на определённость

			switch ((RequestType)iRequsetType)
			{
				case RequestType.Operations:
				case RequestType.Withdrawals:
				case RequestType.CurrentBets:
				case RequestType.CalculatedBets:
					if (TokenCancels.ContainsKey(iRequsetType))
					{
						if (TokenCancels[iRequsetType].Token.CanBeCanceled)
							TokenCancels[iRequsetType].Cancel();
						// The new source is linked to the caller's token and to a fresh source
						// that nothing else holds. It is therefore cancelled when the caller
						// cancels, or when the next call of the same type runs the Cancel above.
						TokenCancels[iRequsetType] = System.Threading.CancellationTokenSource.CreateLinkedTokenSource(ExternalToken, new System.Threading.CancellationTokenSource().Token);
						// Replaces the token that the base call put in InternalToken.
						InternalToken = TokenCancels[iRequsetType].Token;
					}
					result = true;
					break;
				case RequestType.CancelWithdraw:
					result = true;
					break;
				case RequestType.TicketInfo:
					// Pairs with LockAvailable: once it sets IsAvailable to false, TicketInfo
					// requests are refused until the flag is set back.
					result = IsAvailable;
					break;
				default:
					break;
			}

			return result;
		}

		public override void LockAvailable(int RequsetType)
		{
			base.LockAvailable(RequsetType);

			switch (RequsetType)
			{
				case (int)RequestType.TicketInfo:
					IsAvailable = false;
					break;
			}
		}

		public Task<ApiCallCompletedEventArgs> GetOperations(System.Threading.CancellationToken token,
				long iPage, long iPerPage, long md, string langIso3, string sAccessToken)
		{
			string url = baseUrl + API_METHOD_GET_OPERATIONS;
			// Placeholders {0} to {2} take the page, the page size and the escaped access token,
			// and Uri.EscapeDataString throws on a null token. The language and modify-date
			// parameters are appended after formatting, so their text is not parsed as a format
			// string.
			url = String.Format(url, iPage, iPerPage, Uri.EscapeDataString(sAccessToken));
			url += GetLangUrlParam(langIso3);
			url += GetModifyDateParam(md);
			return GetApiRequestTask(url, token, null, null, (int)RequestType.Operations);
		}

		public Task<ApiCallCompletedEventArgs> GetWithdrawals(System.Threading.CancellationToken token,
				long iPage, long iPerPage, long md, string langIso3, string sAccessToken)
		{
			string url = baseUrl + API_METHOD_GET_WITHDRAWALS;
			url = String.Format(url, iPage, iPerPage, Uri.EscapeDataString(sAccessToken));
			url += GetLangUrlParam(langIso3);
			url += GetModifyDateParam(md);
			return GetApiRequestTask(url, token, null, null, (int)RequestType.Withdrawals);
		}

		public Task<ApiCallCompletedEventArgs> GetCurrentBets(System.Threading.CancellationToken token,
				long iPage, long iPerPage, long md, string langIso3, string sAccessToken)
		{
			string url = baseUrl + API_METHOD_GET_CURRENT_BETS;
			// Adds the current time-zone offset as {3}. The int cast drops any fractional part, so
			// a 5.5-hour offset would be sent as 5.
			url = String.Format(url, iPage, iPerPage, Uri.EscapeDataString(sAccessToken),
				(int)TimeZoneManager.CurrentTimeZone.ZoneTotalHours);
			url += GetLangUrlParam(langIso3);
			url += GetModifyDateParam(md);
			return GetApiRequestTask(url, token, null, null, (int)RequestType.CurrentBets);
		}

		public Task<ApiCallCompletedEventArgs> GetCalculatedBets(System.Threading.CancellationToken token,
				long iPage, long iPerPage, DateTime? date, long md, string langIso3, string sAccessToken)
		{
			string url = baseUrl + API_METHOD_GET_CALCULATED_BETS;
			// A null date is sent as an empty string in {3}, and the offset moves to {4}.
			url = String.Format(url, iPage, iPerPage, Uri.EscapeDataString(sAccessToken),
				date.HasValue ? date.Value.ToString("yyyy-MM-dd") : "",
				(int)TimeZoneManager.CurrentTimeZone.ZoneTotalHours);
			url += GetLangUrlParam(langIso3);
			url += GetModifyDateParam(md);
			return GetApiRequestTask(url, token, null, null, (int)RequestType.CalculatedBets);
		}


		//--> cancelWithdrawal
		public Task<ApiCallCompletedEventArgs> CancelWithdrawRequest(System.Threading.CancellationToken token,
												long id, string langIso3, string sAccessToken)
		{
			string url = baseUrl + API_METHOD_CANCEL_WITHDRAWAL;
			// Here the language parameter is appended before String.Format, so its text also
			// passes through formatting. {0} is the withdrawal id and {1} the escaped token.
			url += GetLangUrlParam(langIso3);
			url = String.Format(url, id, Uri.EscapeDataString(sAccessToken));
			return GetApiRequestTask(url, token, null, null, (int)RequestType.CancelWithdraw);
		}

		public Task<ApiCallCompletedEventArgs> GetUrlForCupis(System.Threading.CancellationToken token,
												long id, string langIso3, string sAccessToken)
		{
			string url = baseUrl + API_METHOD_GET_URL_FOR_CUPIS;
			url += GetLangUrlParam(langIso3);
			url = String.Format(url, id, Uri.EscapeDataString(sAccessToken));
			// Tagged as CancelWithdraw, so CheckIsAvailable always allows it and cancels no stored
			// token source for it.
			return GetApiRequestTask(url, token, null, null, (int)RequestType.CancelWithdraw);
		}
	}
}
