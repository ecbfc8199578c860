/*
 * Builds GET requests for event statistics, tournament grids and a statistics page. Each request
 * adds the modification stamp and the language parameter, plus the base TestString suffix when the
 * base TEST flag is set.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;

namespace Core.DL
{
    public class StatisticsSource : BaseSource
    {
        public Task<ApiCallCompletedEventArgs> GetEventStatistic(CancellationToken token, String StatLink, long md, String langIso3)
        {
            string url = API_HOST + API_METHOD_GET_EVENT_STATS + "?id={0}";

            // StatLink fills the id parameter as given.
            url = string.Format(url, StatLink);

            url += GetModifyDateParam(md);

            url += GetLangUrlParam(langIso3);


            if (TEST)
            {
                url += TestString;
            }

            return GetApiRequestTask(url, token);
        }

        public Task<ApiCallCompletedEventArgs> GetTournamentGrid(CancellationToken token, string gridId, long md, String langIso3)
        {
            string url = API_HOST + API_METHOD_GET_TOURNAMENT_GRID + "?id={0}";
            // The grid id fills the id placeholder directly.
            url = string.Format(url, gridId);
            url += GetModifyDateParam(md);
            url += GetLangUrlParam(langIso3);

            if (TEST)
            {
                url += TestString;
            }

            return GetApiRequestTask(url, token);
        }

        internal Task<ApiCallCompletedEventArgs> GetEventStatisticsPage(CancellationToken token, Dictionary<string, string> links, long md, string langIso3)
        {
            var url = API_HOST + API_METHOD_GET_EVENT_STATS_PAGE + "?";
            // Each link becomes key=value followed by '&', and the md parameter closes the list:
            // links a=1 and b=2 with md 5 give "?a=1&b=2&md=5" before the language parameter.
            foreach (var link in links)
            {
                url += string.Format("{0}={1}&", link.Key, link.Value);
            }

            url += "md=" + md.ToString();
            url += GetLangUrlParam(langIso3);

            if (TEST)
            {
                url += TestString;
            }

            return GetApiRequestTask(url, token);
        }
    }
}
