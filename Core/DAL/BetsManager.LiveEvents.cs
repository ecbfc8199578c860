/*
 * Fetches live-event data from the source held by _me, stores each raw response in the memory
 * cache under the given culture, and then parses it into event args. Every endpoint awaits the
 * cache save before parsing, so the cached result matches what the parser receives. The sport
 * endpoint supports versioned requests and falls back to a full snapshot when one is needed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using Core.DL;
using Core.BL;
using Core.BL.CommonForm;
using Core.BL.Managers;
using GetSportsCompletedEventArgs = Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs;

namespace Core.DAL
{
    public partial class BetsManager
    {
        #region Endpoints

        public static async Task<SportTypePayloadCompletedEventArgs> GetLiveEventsBySportAsync(CancellationToken cancellationToken, long[] sportFilter, long version, string culture)
        {
            var apiCallInfo = await _me.src.GetLiveEventsBySportTask(cancellationToken, sportFilter, version, culture);

            // If the parser reports that a snapshot is needed, the response at the requested
            // version is dropped and the same request is repeated with version 0.
            if (BaseParser.IsSnapshotRequestNedded(apiCallInfo))
            {
                apiCallInfo = await _me.src.GetLiveEventsBySportTask(cancellationToken, sportFilter, 0, culture);
                await SaveResultsToMemoryCacheAsync(culture, apiCallInfo);
                // The refetched data is a full snapshot, so the parser's flag is always true here.
                return await _me.ParsePayloadLiveEventsDetailed(apiCallInfo, true);
            }
            await SaveResultsToMemoryCacheAsync(culture, apiCallInfo);
            // The flag is true only when the caller asked for version 0. For example, version 0
            // passes true and version 57 passes false.
            return await _me.ParsePayloadLiveEventsDetailed(apiCallInfo, version == 0);
        }

        public static async Task<GetSportsCompletedEventArgs> GetLiveEventsAsync(CancellationToken cancellationToken, long[] sportFilter, string culture)
        {
            var apiCallInfo = await _me.src.GetLiveEventsTask(cancellationToken, sportFilter, culture);
            await SaveResultsToMemoryCacheAsync(culture, apiCallInfo);
            return await _me.ParsePayloadLiveEvents(apiCallInfo);
        } 

        public static async Task<GetSportsCompletedEventArgs> GetLiveEventsAsync(CancellationToken cancellationToken, string culture)
        {
            var apiCallInfo = await _me.src.GetLiveEventsTask(cancellationToken, culture);
            await SaveResultsToMemoryCacheAsync(culture, apiCallInfo);
            return await _me.ParsePayloadLiveEvents(apiCallInfo);
        }

        public static async Task<GetSportsCompletedEventArgs> GetLiveEventsAsyncDetailed(CancellationToken cancellationToken, long[] eventIdFilter, string culture)
        {
            var apiCallInfo = await _me.src.GetLiveEventsDetailedTask(cancellationToken, eventIdFilter, culture);
            await SaveResultsToMemoryCacheAsync(culture, apiCallInfo);
            // This passes true, the same flag the snapshot path above uses.
            return await _me.ParsePayloadEventsDetailed(apiCallInfo, true);
        }

        #endregion Endpoints
    }
}
