/*
 * Fetches live events for the business layer by forwarding each call, with its arguments
 * unchanged, to the method of the same name on Core.DAL.BetsManager. Overloads without a
 * CancellationToken supply a new token that can never be cancelled, and those that take one pass
 * the caller's token through. Calls by filter alone or by several sport ids yield
 * GetSportsCompletedEventArgs, while calls for one sport id yield
 * SportTypePayloadCompletedEventArgs. Nothing is stored here, and each method only awaits the DAL
 * task, so its result and any exception reach the caller as the DAL produced them.
 */
using System;
using System.Threading.Tasks;
using System.Threading;

using Core.DAL;

namespace Core.BL.Managers
{
    /// <summary>
    /// Live Manager for GetEvents/GetSports operations 
    /// </summary>
    public static partial class BetsManager
    {
        /// <summary>
        /// Get live events
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static async Task<GetSportsCompletedEventArgs> GetLiveEventsTaskAsync(string filter)
        {
            // A default-constructed CancellationToken is never signalled, so this request runs
            // until the DAL finishes or fails; callers who need to stop it should use the overload
            // that takes a token.
            return await Core.DAL.BetsManager.GetLiveEventsTaskAsync(new CancellationToken(), filter);
        }

        public static async Task<GetSportsCompletedEventArgs> GetLiveEventsTaskAsync(CancellationToken cancellationToken, string filter)
        {
            // Neither the token nor filter is checked here, so null or invalid values surface only
            // as the DAL handles them.
            return await Core.DAL.BetsManager.GetLiveEventsTaskAsync(cancellationToken, filter);
        }


        /// <summary>
        /// Get live events for sport ids
        /// </summary>
        /// <returns></returns>
        public static async Task<GetSportsCompletedEventArgs> GetLiveEventsTaskAsync(long[] sportIds, string filter)
        {
            return await Core.DAL.BetsManager.GetLiveEventsTaskAsync(new CancellationToken(), sportIds, filter);
        }

        /// <summary>
        /// The sportIds array goes to the DAL as given, so what a null or empty array returns
        /// depends on the DAL call alone.
        /// </summary>
        public static async Task<GetSportsCompletedEventArgs> GetLiveEventsTaskAsync(CancellationToken cancellationToken, long[] sportIds, string filter)
        {
            return await Core.DAL.BetsManager.GetLiveEventsTaskAsync(cancellationToken, sportIds, filter);
        }


        /// <summary>
        /// The detailed variants mirror the plain ones above but call the DAL's detailed methods,
        /// with the same return type.
        /// </summary>
        public static async Task<GetSportsCompletedEventArgs> GetLiveEventsDetailedTaskAsync(string filter)
        {
            return await Core.DAL.BetsManager.GetLiveEventsDetailedTaskAsync(new CancellationToken(), filter);
        }

        public static async Task<GetSportsCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken cancellationToken, string filter)
        {
            return await Core.DAL.BetsManager.GetLiveEventsDetailedTaskAsync(cancellationToken, filter);
        }


        public static async Task<GetSportsCompletedEventArgs> GetLiveEventsDetailedTaskAsync(long[] sportIds, string filter)
        {
            return await Core.DAL.BetsManager.GetLiveEventsDetailedTaskAsync(new CancellationToken(), sportIds, filter);
        }

        public static async Task<GetSportsCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken cancellationToken, long[] sportIds, string filter)
        {
            return await Core.DAL.BetsManager.GetLiveEventsDetailedTaskAsync(cancellationToken, sportIds, filter);
        }


        /// <summary>
        /// Get live events for sport id
        /// </summary>
        /// <param name="sportId"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static async Task<SportTypePayloadCompletedEventArgs> GetLiveEventsDetailedTaskAsync(long sportId, string filter)
        {
            // Passing true for hasEvents makes this overload behave the same as calling the next
            // one with hasEvents set to true.
            return await Core.DAL.BetsManager.GetLiveEventsDetailedTaskAsync(new CancellationToken(), sportId, filter, true);

        }
        public static async Task<SportTypePayloadCompletedEventArgs> GetLiveEventsDetailedTaskAsync(long sportId, string filter, bool hasEvents)
        {
            return await Core.DAL.BetsManager.GetLiveEventsDetailedTaskAsync(new CancellationToken(), sportId, filter, hasEvents);

        }
        /// <summary>
        /// Only this overload lets the caller choose both the token and hasEvents for a single
        /// sport id.
        /// </summary>
        public static async Task<SportTypePayloadCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken cancellationToken, long sportId, string filter, bool hasEvents)
        {
            return await Core.DAL.BetsManager.GetLiveEventsDetailedTaskAsync(cancellationToken, sportId, filter, hasEvents);
        }

        /// <summary>
        /// Get live events for sport id and event ids
        /// </summary>
        /// <param name="sportId"></param>
        /// <param name="eventIds"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static async Task<SportTypePayloadCompletedEventArgs> GetLiveEventsDetailedTaskAsync(long sportId, long[] eventIds, string filter)
        {
            // This DAL call takes event ids and no hasEvents argument, so no hasEvents value is
            // chosen at this level.
            return await Core.DAL.BetsManager.GetLiveEventsDetailedTaskAsync(new CancellationToken(), sportId, eventIds, filter);

        }

        public static async Task<SportTypePayloadCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken cancellationToken, long sportId, long[] eventIds, string filter)
        {
            return await Core.DAL.BetsManager.GetLiveEventsDetailedTaskAsync(cancellationToken, sportId, eventIds, filter);
        }
    }
  
}
