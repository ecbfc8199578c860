/*
 * Fetches live event data from the shared source held in _me, awaits SaveToDB on each response,
 * then parses it into sport, live-event or extras results. The two GetLiveEventsByGroupsAsync
 * overloads first ask for changes since a timestamp. When the parser's check on that reply calls
 * for a snapshot, they drop that reply unsaved, refetch from timestamp 0, and parse the new reply
 * with the flag set to true. Every method saves before it parses.
 */
using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using DL = Core.DL;
using BL = Core.BL;
using BL2 = Core.BL.Managers;
using Android.OS;
using Core.DL;
using Core.BL;
using System.Threading.Tasks;
using System.Threading;
using Core.DAL;

namespace Core.DAL
{
    public partial class BetsManager
    {
        /// <summary>
        /// Uses the fetch overload that takes no timestamp or sport ids, and always parses with the
        /// flag set to true.
        /// </summary>
        public static async Task<BL2.BetsManager.GetSportsCompletedEventArgs> GetSportsAsync(CancellationToken cancellationToken, string apiVersion)
        {
            // fetch data from server
            DL.ApiCallCompletedEventArgs response = await _me.src.GetLiveEventsDetailedTask(cancellationToken, apiVersion);

            await SaveToDB(apiVersion, response);

            // parse response
            return await _me.ParseSportsPayload(response, true);
        }

        public static async Task<BL.SportTypePayloadCompletedEventArgs> GetLiveEventsByGroupsAsync(CancellationToken cancellationToken, long whenWasUpdatedLast, string apiVersion, bool isFirstRequest)
        {
            // isFirstRequest is passed to both fetches but never reaches the parser.
            DL.ApiCallCompletedEventArgs response = await _me.src.GetLiveEventsDetailedTask(cancellationToken, whenWasUpdatedLast, apiVersion, isFirstRequest);

            if (BaseParser.IsSnapshotRequestNedded(response))
            {
                // update full snapshot
                response = await BetsManager._me.src.GetLiveEventsDetailedTask(cancellationToken, 0, apiVersion, isFirstRequest);
                await SaveToDB(apiVersion, response);

                return await _me.ParsePayloadLiveEventsDetailed(response, true);
            }
            else
            {
                await SaveToDB(apiVersion, response);
                // The flag is true only when the caller asked from 0: whenWasUpdatedLast 0 gives
                // true, and 42 gives false.
                return await _me.ParsePayloadLiveEventsDetailed(response, whenWasUpdatedLast == 0);
            }
        }

        /// <summary>
        /// Follows the same flow as the overload above, but limits both fetches to sportIds and
        /// always passes false where that overload forwards isFirstRequest.
        /// </summary>
        public static async Task<BL.SportTypePayloadCompletedEventArgs> GetLiveEventsByGroupsAsync(CancellationToken cancellationToken, long whenWasUpdatedLast, long[] sportIds, string apiVersion)
        {
            DL.ApiCallCompletedEventArgs response = await _me.src.GetLiveEventsDetailedTask(cancellationToken, whenWasUpdatedLast, sportIds, apiVersion, false);

            if (BaseParser.IsSnapshotRequestNedded(response))
            {
                // update full snapshot
                response = await _me.src.GetLiveEventsDetailedTask(cancellationToken, 0, sportIds, apiVersion, false);
                await SaveToDB(apiVersion, response);

                return await _me.ParsePayloadLiveEventsDetailed(response, true);
            }
            else
            {
                await SaveToDB(apiVersion, response);
                return await _me.ParsePayloadLiveEventsDetailed(response, whenWasUpdatedLast == 0);
            }
        }

        /// <summary>
        /// Always requests from timestamp 0 for the given sportIds, so extras are parsed from a
        /// full reply and never from changes.
        /// </summary>
        public static async Task<BL2.BetsManager.GetExtrasCompletedEventArgs> GetSportExtrasAsync(CancellationToken cancellationToken, long[] sportIds, string apiVersion)
        {
            // fetch data from server
            DL.ApiCallCompletedEventArgs response = await _me.src.GetLiveEventsDetailedTask(cancellationToken, 0, sportIds, apiVersion, false);

            await SaveToDB(apiVersion, response);

            // parse response
            return await _me.ParseExtrasPayload(response);
        }
    }
}
