/*
 * Builds query URLs for a betting HTTP API and passes each to the base class's request helpers,
 * returning the pending call as a Task. Each method joins ApiUrl, an endpoint constant and query
 * parameters. It then adds the language parameter through GetLangUrlParam and, when the inherited
 * TEST flag is set, appends TestString. Most id arrays are sorted ascending and joined with
 * IDS_DELIMITER before formatting, and several overloads only fill in defaults and forward to one
 * full method. Every request goes through GetApiRequestTask except the toto checkout, which posts
 * form pairs through PostApiRequestTask.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Core.DL
{
    /// <summary>
    /// Declares no instance fields, only a constant. Every value used besides the arguments
    /// (ApiUrl, the endpoint constants, TEST, TestString) comes from BaseSource, so calls share
    /// only that inherited configuration.
    /// </summary>
    public class BetsSource : BaseSource
    {
        /// <summary>
        /// Separator placed between ids in list parameters; ids {42, 7, 19}, once sorted and
        /// joined, give "7_19_42".
        /// </summary>
        public const string IDS_DELIMITER = "_";
        /// <summary>
        /// task for getting future live events
        /// </summary>
        /// <param name="ShowEventsAfterDate">show events after date or not</param>
        /// <param name="date">request data for specific date</param>
        public Task<ApiCallCompletedEventArgs> GetFutureLiveEventsTask(CancellationToken token, bool ShowEventsAfterDate, DateTime date, string langIso3)
        {
            string apiMethod = ApiUrl + API_METHOD_LIVE_FUTURE_EVENTS_LIST + "?mode={0}&date={1}";
            // mode becomes 1 when ShowEventsAfterDate is true and 0 otherwise. The date is written
            // as four-digit year, two-digit month and two-digit day joined by hyphens, so its time
            // part is dropped.
            var url = string.Format(apiMethod, ShowEventsAfterDate ? 1 : 0, date.ToString("yyyy-MM-dd"));
            url += GetLangUrlParam(langIso3, false);
            // When TEST is on, TestString is appended after the language parameter, making it the
            // last part of the query here and in most methods below.
            if (TEST)
            {
                url += TestString;
            }
            return GetApiRequestTask(url, token);
        }

        public Task<ApiCallCompletedEventArgs> GetOfflineSportsTask(CancellationToken token, string langIso3)
        {
            // The version caption constant sits directly after "?", so parameters formatted in
            // later methods, such as "&sportIds=", start with "&".
            var url = ApiUrl + API_METHOD_OFFLINE_SPORT_TYPES + "?" + CAPTION_VESION_BOOK_ON_NET;
            url += GetLangUrlParam(langIso3, false);
            if (TEST)
            {
                url += TestString;
            }
            return GetApiRequestTask(url, token);
        }
        public Task<ApiCallCompletedEventArgs> GetLiveSportsTask(CancellationToken token, string langIso3)
        {
            // Same URL shape as the offline sports call, differing only in the endpoint constant.
            var url = ApiUrl + API_METHOD_LIVE_SPORT_TYPES + "?" + CAPTION_VESION_BOOK_ON_NET;
            url += GetLangUrlParam(langIso3, false);
            if (TEST)
            {
                url += TestString;
            }
            return GetApiRequestTask(url, token);
        }
        public Task<ApiCallCompletedEventArgs> GetOfflineChampionshipsTask(CancellationToken token, long[] sportIds, string langIso3)
        {
            var url = ApiUrl + API_METHOD_OFFLINE_CHAMPIONSHIPS + "?" + CAPTION_VESION_BOOK_ON_NET +
                "&sportIds={0}";
            // Sorting before the join makes the same set of sport ids, in any order, produce an
            // identical URL. A null array throws from OrderBy, and an empty one leaves "sportIds="
            // with no value.
            url = string.Format(url, string.Join(IDS_DELIMITER, sportIds.OrderBy(i => i).ToArray()));
            url += GetLangUrlParam(langIso3, false);
            if (TEST)
            {
                url += TestString;
            }
            return GetApiRequestTask(url, token);
        }
        public Task<ApiCallCompletedEventArgs> GetOfflineEventsByChampTask(CancellationToken token, long[] championshipsIds, bool withExtras, string langIso3)
        {
            var url = ApiUrl + API_METHOD_OFFLINE_EVENTS_DETAILED + "?" + CAPTION_VESION_BOOK_ON_NET +
                "&championshipsIds={0}&withExtras={1}";
            // Requests event details filtered by championships, with withExtras sent as 1 or 0.
            url = string.Format(url, string.Join(IDS_DELIMITER, championshipsIds.OrderBy(i => i).ToArray()), withExtras ? 1 : 0);
            url += GetLangUrlParam(langIso3, false);
            if (TEST)
            {
                url += TestString;
            }
            return GetApiRequestTask(url, token);
        }
        public Task<ApiCallCompletedEventArgs> GetOfflineEventsBySportTask(CancellationToken token, long[] sportIds, bool withExtras, string langIso3)
        {
            var url = ApiUrl + API_METHOD_OFFLINE_EVENTS_DETAILED + "?" + CAPTION_VESION_BOOK_ON_NET +
                "&sportIds={0}&withExtras={1}";
            // Uses the same endpoint as GetOfflineEventsByChampTask but filters by sportIds
            // instead of championshipsIds.
            url = string.Format(url, string.Join(IDS_DELIMITER, sportIds.OrderBy(i => i).ToArray()), withExtras ? 1 : 0);
            url += GetLangUrlParam(langIso3, false);
            if (TEST)
            {
                url += TestString;
            }
            return GetApiRequestTask(url, token);
        }
        public Task<ApiCallCompletedEventArgs> GetOfflineEventsTask(CancellationToken token, string langIso3)
        {
            // Uses the same endpoint with no id filter and no withExtras parameter.
            var url = ApiUrl + API_METHOD_OFFLINE_EVENTS_DETAILED + "?" + CAPTION_VESION_BOOK_ON_NET;
            url += GetLangUrlParam(langIso3, false);
            if (TEST)
            {
                url += TestString;
            }
            return GetApiRequestTask(url, token);
        }
        public Task<ApiCallCompletedEventArgs> GetLiveEventsBySportTask(CancellationToken token, long[] sportIds, string langIso3)
        {
            // Forwards with md set to 0, leaving GetModifyDateParam to decide what a zero value
            // adds.
            return GetLiveEventsBySportTask(token, sportIds, 0, langIso3);
        }
        public Task<ApiCallCompletedEventArgs> GetLiveEventsBySportTask(CancellationToken token, long[] sportIds, long md, string langIso3)
        {
            var url = ApiUrl + API_METHOD_LIVE_EVENTS + "?" + CAPTION_VESION_BOOK_ON_NET +
                "&sportIds={0}";
            url = string.Format(url, string.Join(IDS_DELIMITER, sportIds.OrderBy(i => i).ToArray()));
            url += GetLangUrlParam(langIso3, false);
            // Here the modify-date parameter follows the language parameter; the detailed live
            // method below adds them in the opposite order.
            url += GetModifyDateParam(md, false);
            if (TEST)
            {
                url += TestString;
            }
            return GetApiRequestTask(url, token);
        }
        public Task<ApiCallCompletedEventArgs> GetLiveEventsTask(CancellationToken token, string langIso3)
        {
            // Passing null for eventIds makes the full overload skip the eventIds parameter
            // entirely.
            return GetLiveEventsTask(token, null, langIso3);
        }
        public Task<ApiCallCompletedEventArgs> GetLiveEventsTask(CancellationToken token, long[] eventIds, string langIso3)
        {
            var url = ApiUrl + API_METHOD_LIVE_EVENTS + "?" + CAPTION_VESION_BOOK_ON_NET;
            // Only a non-null array adds eventIds; an empty array still adds "&eventIds=" with
            // nothing after it.
            if (eventIds != null)
            {
                url += string.Format("&eventIds={0}", string.Join(IDS_DELIMITER, eventIds.OrderBy(i => i).ToArray()));
            }
            url += GetLangUrlParam(langIso3, false);
            if (TEST)
            {
                url += TestString;
            }
            return GetApiRequestTask(url, token);
        }
        public Task<ApiCallCompletedEventArgs> GetLiveEventsDetailedTask(CancellationToken token, string langIso3)
        {
            // These short overloads fill md with 0 and ids with null as needed, and only the md
            // overload exposes forced. All of them end in the overload that takes both md and ids.
            return GetLiveEventsDetailedTask(token, 0, null, langIso3);
        }
        public Task<ApiCallCompletedEventArgs> GetLiveEventsDetailedTask(CancellationToken token, long[] ids, string langIso3)
        {
            return GetLiveEventsDetailedTask(token, 0, ids, langIso3);
        }
        public Task<ApiCallCompletedEventArgs> GetLiveEventsDetailedTask(CancellationToken token, long md, string langIso3, bool forced = false)
        {
            return GetLiveEventsDetailedTask(token, md, null, langIso3, forced);
        }
        public Task<ApiCallCompletedEventArgs> GetLiveEventsDetailedTask(CancellationToken token, long md, long[] ids, string langIso3, bool forced = false)
        {
            var url = ApiUrl + API_METHOD_LIVE_EVENTS_DETAILED + "?" + CAPTION_VESION_BOOK_ON_NET;
            if (ids != null)
            {
                // Sorted ids go into a parameter named "ids", not "eventIds" as in
                // GetLiveEventsTask.
                url += string.Format("&ids={0}", string.Join(IDS_DELIMITER, ids.OrderBy(i => i).ToArray()));
            }
            url += GetModifyDateParam(md, false);
            url += GetLangUrlParam(langIso3, false);
            if (TEST)
            {
                url += TestString;
            }
            // The only call in the class that passes extra arguments to GetApiRequestTask: null,
            // null and 0 in the positional slots, with the caller's forced flag last.
            return GetApiRequestTask(url, token, null, null, 0, forced);
        }
        public Task<ApiCallCompletedEventArgs> GetOfflineEventsDetailedTask(CancellationToken token, long[] ids, string langIso3)
        {
            var url = ApiUrl + API_METHOD_OFFLINE_EVENTS_DETAILED + "?" + CAPTION_VESION_BOOK_ON_NET + "&ids={0}";
            // Unlike the other id lists, these ids are joined with a literal "_" without sorting,
            // so the caller's order is kept: {42, 7} becomes "ids=42_7".
            url = string.Format(url, string.Join(@"_", ids));
            url += GetLangUrlParam(langIso3, false);
            if (TEST)
            {
                url += TestString;
            }
            return GetApiRequestTask(url, token);
        }
        public Task<ApiCallCompletedEventArgs> GetOfflineExtrasTask(CancellationToken token, long[] eventIds, string langIso3)
        {
            var url = ApiUrl + API_METHOD_OFFLINE_EXTRAS + "?" + CAPTION_VESION_BOOK_ON_NET + "&eventIds={0}";
            // Calls the extras endpoint, keyed by the sorted eventIds.
            url = string.Format(url, string.Join(IDS_DELIMITER, eventIds.OrderBy(i => i).ToArray()));
            url += GetLangUrlParam(langIso3, false);
            if (TEST)
            {
                url += TestString;
            }
            return GetApiRequestTask(url, token);
        }
        public Task<ApiCallCompletedEventArgs> GetOfflineEventsWithExtrasTask(CancellationToken token, long[] eventIds, long md, string langIso3)
        {
            // Forms only the query tail starting "&ids=...", and the base is prefixed below with
            // "?" between. champOnly is 1 when any ids are given and
            // 0 for an empty array. An empty array still yields "ids=" with nothing after it, and
            // a null array throws.
            string url = string.Format(@"&ids={0}&champOnly={1}", string.Join(IDS_DELIMITER, eventIds.OrderBy(i => i).ToArray()), eventIds.Count() > 0 ? 1 : 0);
            // The md parameter and then TestString are added to the tail before the base is
            // prefixed, so in this method TestString lands ahead of the language parameter
            // appended at the end.
            url += GetModifyDateParam(md, false);
            if (TEST)
            {
                url += TestString;
            }
            // For eventIds {9, 3}, the tail "&ids=3_9&champOnly=1" is placed after ApiUrl, the
            // endpoint constant and "?", so the query opens with "?&".
            url = string.Format(@"{0}{1}?{2}", ApiUrl, API_METHOD_OFFLINE_EVENTS_DETAILED, url);
            url += GetLangUrlParam(langIso3, false);
            return GetApiRequestTask(url, token);
        }
        public Task<ApiCallCompletedEventArgs> GetOfflineEventsWithExtrasByEventTask(CancellationToken token, long[] eventIds, long md, string langIso3)
        {
            // Unlike the method above, champOnly is fixed at 0 whatever the ids. The base is
            // joined by "?" below.
            string url = string.Format(@"&champOnly=0&ids={0}", string.Join(IDS_DELIMITER, eventIds.OrderBy(i => i).ToArray()));
            url += GetModifyDateParam(md, false);
            url = string.Format(@"{0}{1}?{2}", ApiUrl, API_METHOD_OFFLINE_EVENTS_DETAILED, url);
            url += GetLangUrlParam(langIso3, false);
            // Here TestString is appended after the base and the language parameter, so it ends
            // the URL, unlike in the method above.
            if (TEST)
            {
                url += TestString;
            }
            return GetApiRequestTask(url, token);
        }

        /// <summary>
        /// Получение списка тотов
        /// </summary>
        /// <param name="token">Токен таска</param>
        /// <param name="archive">Архивные\Текущие</param>
        /// <param name="langIso3">Язык</param>
        public Task<ApiCallCompletedEventArgs> GetTotoListTask(CancellationToken token, bool archive, long page, long perPage, string langIso3)
        {
            // archive selects the archive list endpoint, otherwise the current list; page and
            // perPage fill the page and per_page parameters.
            var url = ApiUrl + (archive ? API_METHOD_TOTOS_ARCHIVE_LIST : API_METHOD_TOTOS_CURRENT_LIST) +
                "?" + "&page={0}&per_page={1}";
            url = string.Format(url, page, perPage);
            url += GetLangUrlParam(langIso3, false);

            if (TEST)
            {
                url += TestString;
            }
            return GetApiRequestTask(url, token);
        }
        public Task<ApiCallCompletedEventArgs> GetTotoBetsListTask(CancellationToken token, long Id, string authToken, string langIso3)
        {
            var url = ApiUrl + API_METHOD_TOTO_BETS_LIST + "?" + "&id={0}&authToken={1}";
            // Id and authToken are formatted into the query string exactly as given.
            url = string.Format(url, Id, authToken);
            url += GetLangUrlParam(langIso3, false);
            if (TEST)
            {
                url += TestString;
            }
            return GetApiRequestTask(url, token);
        }
        public Task<ApiCallCompletedEventArgs> TotoCheckoutTask(CancellationToken token, long Id, decimal sum, long[] evts, long[] win_first, long[] draw, long[] win_second, string authToken, string hash, string langIso3)
        {
            // Form pairs for the POST body are added in this order: sum, hash, authToken, then
            // each selection list.
            List<KeyValuePair<string, string>> Params = new List<KeyValuePair<string, string>>();
            // sum is written with the base class's DOUBLE_FORMAT.
            Params.Add(new KeyValuePair<string, string>("sum", sum.ToString(DOUBLE_FORMAT)));
            Params.Add(new KeyValuePair<string, string>("hash", hash));
            Params.Add(new KeyValuePair<string, string>("authToken", authToken));
            // Each selected id becomes its own key with an empty value; for example, win_first
            // {12, 15} and draw {13} give the keys "win_first[12]", "win_first[15]" and
            // "draw[13]". A null list adds nothing, and a repeated id yields a repeated key.
            if (win_first != null)
                foreach (long item in win_first)
                    Params.Add(new KeyValuePair<string, string>(String.Format("win_first[{0}]", item), ""));
            if (draw != null)
                foreach (long item in draw)
                    Params.Add(new KeyValuePair<string, string>(String.Format("draw[{0}]", item), ""));
            if (win_second != null)
                foreach (long item in win_second)
                    Params.Add(new KeyValuePair<string, string>(String.Format("win_second[{0}]", item), ""));
            if (evts != null)
                foreach (long item in evts)
                    Params.Add(new KeyValuePair<string, string>(String.Format("evts[{0}]", item), ""));

            // Unlike the selections, the toto id and the language travel in the query string, not
            // in the form pairs.
            var url = ApiUrl + API_METHOD_TOTO_CHECKOUT + "?" + "&id={0}";
            url = string.Format(url, Id);
            url += GetLangUrlParam(langIso3, false);
            if (TEST)
            {
                url += TestString;
            }

            // The only request in the class that posts instead of getting.
            return PostApiRequestTask(url, Params, token);
        }

        /// <summary>
        /// Список ставок на выигрыш заданное кол-во событий
        /// </summary>
        /// <param name="token">Токен таска</param>
        /// <param name="id">ID тотализатора</param>
        /// <param name="WinCount">Количество событий на выигрыш</param>
        /// <param name="page">Номер страницы</param>
        /// <param name="perPage">Количество записей на странице</param>
        /// <param name="langIso3">Язык</param>
        public Task<ApiCallCompletedEventArgs> GetTotoBets(CancellationToken token, long id, long WinCount, long page, long perPage, string langIso3)
        {
            var url = ApiUrl + API_METHOD_TOTO_BETS + "?" + "&page={0}&id={1}&per_page={2}&win_count={3}";
            // The array order page, id, perPage, WinCount matches placeholders {0} to {3}, so
            // reordering either side swaps values in the URL. For example, page 2, id 5, perPage
            // 20 and WinCount 13 give "&page=2&id=5&per_page=20&win_count=13".
            url = string.Format(url, new object[] { page, id, perPage, WinCount });
            url += GetLangUrlParam(langIso3, false);
            if (TEST)
            {
                url += TestString;
            }
            return GetApiRequestTask(url, token);
        }

        /// <summary>
        /// Список суммы выигрышей(сверхприбыли) по id тотализатора
        /// </summary>
        /// <param name="token">Токен таска</param>
        /// <param name="id">ID тотализатора</param>
        /// <param name="langIso3">Язык</param>
        public Task<ApiCallCompletedEventArgs> GetTotoWinBets(CancellationToken token, long id, long page, long perPage, string langIso3)
        {
            var url = ApiUrl + API_METHOD_TOTO_WIN_BETS + "?" + "&page={0}&id={1}&per_page={2}";
            // Uses the same paging pair as GetTotoBets but without win_count; the arguments fill
            // page, id and per_page in that order.
            url = string.Format(url, page, id, perPage);
            url += GetLangUrlParam(langIso3, false);
            if (TEST)
            {
                url += TestString;
            }
            return GetApiRequestTask(url, token);
        }
    }
}
