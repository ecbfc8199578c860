/*
 * Exposes business-layer entry points for offline extras, offline events and live events by sport.
 * Each method awaits the same-named method on Core.DAL.BetsManager with its arguments unchanged
 * and returns that result as is. No state is kept between calls, and the cancellation token and
 * any exception from the data layer pass straight through to the caller.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Core.BL.Managers
{
    public static partial class BetsManager
    {
        #region Get Offline Extras
        public static async Task<GetExtrasCompletedEventArgs> GetOfflineExtrasTaskAsync(CancellationToken cancellationToken, long[] ids, string subscriptionGuid = "")
        {
            // The ids array goes to the data layer as given, and this method adds no check for a
            // null or empty array.
            var result = await Core.DAL.BetsManager.GetOfflineExtrasTaskAsync(cancellationToken, ids, subscriptionGuid);
            return result;
        }
        #endregion

        #region Get Offline Events With Extras
        public static async Task<BasePayloadCompletedEventArgs<SportType>> GetOfflineEventsWithExtrasTaskAsync(CancellationToken cancellationToken, 
            long[] sportsUids = null, long countryUid = -1, string subscriptionGuid = "")
        {
            // The default values (a null sport list, countryUid of -1 and an empty subscription
            // guid) are forwarded untouched, so the data layer alone decides what they mean.
            var result = await Core.DAL.BetsManager.GetOfflineEventsWithExtrasTaskAsync(cancellationToken,
                sportsUids, countryUid, subscriptionGuid);
            return result;
        }

        public static async Task<BasePayloadCompletedEventArgs<SportType>> GetOfflineEventsWithExtrasByEventTaskAsync(CancellationToken cancellationToken,
            long[] sportsUids = null, long countryUid = -1, string subscriptionGuid = "")
        {
            // This takes the same arguments and returns the same type as the method above. Only
            // the data-layer method it calls is different.
            var result = await Core.DAL.BetsManager.GetOfflineEventsWithExtrasByEventTaskAsync(cancellationToken,
                sportsUids, countryUid, subscriptionGuid);
            return result;
        }
        #endregion

        #region Get Offline Events
        public static async Task<GetSportsCompletedEventArgs> GetOfflineEventsTaskAsync(CancellationToken cancellationToken, string subscriptionGuid = "")
        {
            var result = await Core.DAL.BetsManager.GetOfflineEventsTaskAsync(cancellationToken, subscriptionGuid);
            return result;
        }
        #endregion

        #region Get Live Events By Sports
        public static async Task<SportTypePayloadCompletedEventArgs> GetLiveEventsBySportTaskAsync(CancellationToken cancellationToken, long[] sportsUids = null, string subscriptionGuid = "")
        {
            var result = await Core.DAL.BetsManager.GetLiveEventsBySportTaskAsync(cancellationToken, sportsUids, subscriptionGuid);
            return result;
        }

        /// <summary>
        /// This overload adds countryUid to the one above. A call whose third argument is a string
        /// binds to the other overload, because a string cannot convert to long.
        /// </summary>
        public static async Task<SportTypePayloadCompletedEventArgs> GetLiveEventsBySportTaskAsync(CancellationToken cancellationToken, long[] sportsUids = null, long countryUid = -1, string subscriptionGuid = "")
        {
            var result = await Core.DAL.BetsManager.GetLiveEventsBySportTaskAsync(cancellationToken, sportsUids, countryUid, subscriptionGuid);
            return result;
        }
        #endregion
    }
}
