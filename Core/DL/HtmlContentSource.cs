/*
 * Requests an additional menu page by content id, appending the escaped id as a ContentId
 * parameter.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Core.BL.Managers;

namespace Core.DL
{
	public class HtmlContentSource : BaseSource
	{
		#region HTML Menu contents

		public Task<ApiCallCompletedEventArgs> GetContent(CancellationToken token, string contentId, string langIso3)
		{
			string url = API_URI + API_METHOD_GET_ADDITIONAL_MENU_PAGE + "&ContentId=" +
				Uri.EscapeDataString(contentId);

			#region Test 

			if (TEST == true)
				url += TestString;

			#endregion

			// Here the language parameter comes after TestString, the reverse of the order in the
			// other sources.
			url += GetLangUrlParam(langIso3);

			return GetApiRequestTask(
				url,
				token);
		}

		#endregion
	}
}
