/*
 * Gives the business layer a thin async facade over the data-layer BetsManager: each method below
 * awaits one data-layer call with the same token, IDs and refSource and returns its result
 * unchanged, adding no caching, filtering or error handling. The nested event-args type pairs a
 * reply with a CallError.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Core.DAL;
using Core.DL;
using Newtonsoft.Json;

namespace Core.BL.Managers
{
    public static partial class BetsManager
    {
        public class GetFutureLiveEventsCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            /// <summary>
            /// The constructor stores the reply as passed, with no null check.
            /// </summary>
            public Dictionary<long, SportType> Reply;

            public GetFutureLiveEventsCompletedEventArgs(Dictionary<long, SportType> reply, CallError error) : base(error)
            {
                Reply = reply;
            }
        }

        #region Methods

        public static async Task<GetSportsCompletedEventArgs> GetSportsTaskAsync(CancellationToken tCanceler, string refSource = default(string))
        {
            // Forwards to the offline sports call; live sports go through GetLiveSportsTaskAsync.
            return await DAL.BetsManager.GetOfflineSportsTaskAsync(tCanceler, refSource);
        }

        public static async Task<GetSportsCompletedEventArgs> GetLiveSportsTaskAsync(CancellationToken tCanceler, string refSource = default(string))
        {
            return await DAL.BetsManager.GetLiveSportsTaskAsync(tCanceler, refSource);
        }

        public static async Task<GetSportsCompletedEventArgs>
            GetChampionshipsTaskAsync(CancellationToken tCanceler, long[] nSportID, string refSource = default(string))
        {
            // The sport ID array passes through as is, so handling of empty or null input rests
            // with the data layer.
            return await DAL.BetsManager.GetOfflineChampionshipsTaskAsync(tCanceler, nSportID, refSource);
        }

        public static async Task<GetSportsCompletedEventArgs>
            GetEventsByChampionshipsTaskAsync(CancellationToken tCanceler, long[] nChampIDs, bool bTopOnly,
            string refSource = default(string))
        {
            // bTopOnly passes straight through to the data-layer query.
            return await DAL.BetsManager.GetOfflineEventsByChampTaskAsync(tCanceler, nChampIDs, bTopOnly, refSource);
        }


        public static async Task<GetSportsCompletedEventArgs>
            GetEventsBySportTaskAsync(CancellationToken tCanceler, long[] nSportIDs, bool bTopOnly,
            string refSource = default(string))
        {
            // Same pattern as the championship lookup, but keyed by sport IDs.
            return await DAL.BetsManager.GetOfflineEventsBySportTaskAsync(tCanceler, nSportIDs, bTopOnly, refSource);
        }

        #endregion
    }
}
