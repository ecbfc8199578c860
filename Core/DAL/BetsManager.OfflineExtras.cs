/*
 * Fetches offline extras and events-with-extras for a period through the shared _me.src source,
 * then parses them with _me's parsers. Each method makes the request, passes the raw result to
 * ProcessPeriodResult and then parses it. The two event methods retry with an id of 0 when
 * BaseParser.IsSnapshotRequestNedded flags the first result.
 */
using System;
using System.Timers;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Core.BL;
using Exception = System.Exception;
using GUIAndroid;
using GUIAndroid.datatype;
using GUIAndroid.GUIHelper;
using GUIAndroid.parser;
using GUIAndroid.regions;
using Core.DB;
using Core.DL;
using Environment = System.Environment;
using Core.BL.Order;
using Core.BL.LuckySix;
using Core.BL.Managers;
using static Core.AppEvents;
using GetExtrasCompletedEventArgs = Core.BL.Managers.BetsManager.GetExtrasCompletedEventArgs;

namespace Core.DAL
{
    public partial class BetsManager
    {
        #region Offline Godlike Group zone

        /// <summary>
        /// Not filtered by a single id, so it has no retry path and passes the result straight to
        /// ProcessPeriodResult and ParseOfflineExtras.
        /// </summary>
        public static async Task<GetExtrasCompletedEventArgs> GetOfflineAllExtrasExceptSport(CancellationToken cancellationToken, long[] sports, string period)
        {
            ApiCallCompletedEventArgs result = await _me.src.GetOfflineExtrasTask(cancellationToken, sports, period);
            await ProcessPeriodResult(period, result);

            var parsedOutput = await _me.ParseOfflineExtras(result);       
            return parsedOutput;
        }

        public static async Task<BasePayloadCompletedEventArgs<SportType>> GetOfflineEventsWithExtras(
            CancellationToken cancellationToken, long[] extras, long sportId, string period)
        {
            var result = await _me.src.GetOfflineEventsWithExtrasTask(cancellationToken, extras, sportId, period);

            // When the check passes, the first result is dropped without going through
            // ProcessPeriodResult; only the retried result is processed and parsed.
            if (BaseParser.IsSnapshotRequestNedded(result))
            {
                // The retry asks again with sportId 0, and its result is always parsed with the
                // flag set to true.
                var lResult = await _me.src.GetOfflineEventsWithExtrasTask(cancellationToken, extras, 0, period);
                await ProcessPeriodResult(period, lResult);
                return await _me.ParseOfflineEventsWithExtras(lResult, true, extras);
            }

            await ProcessPeriodResult(period, result);
            // The flag is true only when the caller already asked with sportId 0, so the parser
            // gets the same flag as in the retry branch.
            return await _me.ParseOfflineEventsWithExtras(result, sportId == 0, extras);
        }

        public static async Task<BasePayloadCompletedEventArgs<SportType>> GetOfflineEventsWithExtrasByEvent
            (CancellationToken cancellationToken, long[] extras, long eventId, string period)
        {
            var result = await _me.src.GetOfflineEventsWithExtrasByEventTask(cancellationToken, extras, eventId, period);

            if (BaseParser.IsSnapshotRequestNedded(result))
            {
                // Same retry as for sports: the event id becomes 0 and the flag below is true.
                var lResult = await _me.src.GetOfflineEventsWithExtrasByEventTask(cancellationToken, extras, 0, period);
                await ProcessPeriodResult(period, lResult);
                return await _me.ParseOfflineEventsWithExtras(lResult, true);
            }

            await ProcessPeriodResult(period, result);
            // The flag is true only when eventId is 0, for example a call with eventId 0 gets the
            // same flag as the retry.
            return await _me.ParseOfflineEventsWithExtras(result, eventId == 0);
        }
        #endregion Offline Godlike Group zone
    }
}
