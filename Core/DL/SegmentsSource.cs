/*
 * Builds the segments request from the fixed method path plus the language parameter and returns
 * the base GET task without awaiting it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;

namespace Core.DL
{
    public class SegmentsSource : BaseSource
    {
        public Task<ApiCallCompletedEventArgs> SyncronizeSegmentsTaskAsync(CancellationToken token, String langIso3)
        {
            String url = API_HOST + API_METHOD_GET_SEGMENTS;
            url += GetLangUrlParam(langIso3);
            return GetApiRequestTask(url, token);
        }
    }
}
