/*
 * Reads and writes the user's settings through the API. The read is a GET carrying the
 * modification stamp and an optional token. The write POSTs one form field and requires a token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;

namespace Core.DL
{
    class SettingsSource : BaseSource
    {
        public Task<ApiCallCompletedEventArgs> GetUserSettings(CancellationToken token, long md, String accessToken = null)
        {
            var url = API_HOST + API_METHOD_GET_USER_SETTINGS + String.Format("?md={0}", md);
            // A null or empty token leaves the parameter out, so settings are requested with no
            // token.
            if (!string.IsNullOrEmpty(accessToken))
            {
                url = string.Format("{0}&access_token={1}", url, Uri.EscapeDataString(accessToken));
            }

            return GetApiRequestTask(url, token);
        }

        public Task<ApiCallCompletedEventArgs> UpdateUserSettings(CancellationToken token, String accessToken, String value)
        {
            var url = API_HOST
                      + API_METHOD_UPDATE_USER_SETTINGS
                      + string.Format("?access_token={0}", Uri.EscapeDataString(accessToken));

            var values = new List<KeyValuePair<String, String>>();
            // The whole settings payload travels as the single field "Settings.value".
            values.Add(new KeyValuePair<string, string>("Settings.value", value));
            return PostApiRequestTask(url, values, token);
        }
    }
}
