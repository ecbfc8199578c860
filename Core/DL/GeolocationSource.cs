/*
 * Builds GET requests that ask the API whether a region is allowed, either by coordinates or by a
 * country code. Both overloads fill the placeholders in the method constant before appending the
 * language parameter.
 */
using System.Threading;
using System.Threading.Tasks;
using Core.BL.Managers;

namespace Core.DL
{
	public class GeolocationSource : BaseSource
	{
		#region Geo structure

		public Task<ApiCallCompletedEventArgs> IsAllowedRegionTask(CancellationToken token,
			double latitude, double longitude, string langIso3)
		{
			string url = API_URI + API_METHOD_GET_IS_REGION_ALLOWED;
			// Both coordinates are written using DOUBLE_FORMAT rather than the default number
			// formatting.
			url = string.Format(url, latitude.ToString(DOUBLE_FORMAT), longitude.ToString(DOUBLE_FORMAT));
			url += GetLangUrlParam(langIso3);

			return GetApiRequestTask(
				url,
				token);
		}

		public Task<ApiCallCompletedEventArgs> IsAllowedRegionTask(CancellationToken token,
			string countryIso, string langIso3)
		{
			string url = API_URI + API_METHOD_GET_IS_REGION_ALLOWED_BY_ID;
			url = string.Format(url, countryIso);
			url += GetLangUrlParam(langIso3);

			return GetApiRequestTask(
				url,
				token);
		}


		#endregion
	}
}
