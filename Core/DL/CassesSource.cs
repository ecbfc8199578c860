/*
 * Builds the URL for the Casses list request, adds the language parameter and, in test mode,
 * TestString, then sends it as a GET request.
 */
using System.Threading;
using System.Threading.Tasks;
using Core.BL.Managers;

namespace Core.DL
{
	public class CassesSource : BaseSource
	{
		#region Casses

		public Task<ApiCallCompletedEventArgs> GetCassesTask(CancellationToken token, string langIso3)
		{
			string url = API_URI + API_METHOD_GET_CASSES_LIST;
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
