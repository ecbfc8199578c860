/*
 * Requests the current server time using only the method path and the language parameter built
 * with its true flag, then returns the base GET task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;

namespace Core.DL
{
    public class TimeZoneSource : BaseSource
    {
        public Task<ApiCallCompletedEventArgs> GetCurrentServerTimeTask(CancellationToken token, String LangIso3)
        {
            String url = API_HOST + API_METHOD_GET_SERVER_TIME;
            url += GetLangUrlParam(LangIso3, true);
            return GetApiRequestTask(url, token);
        }
    }
}
