/*
 * Business-layer wrappers that forward bet and Toto requests to the data-layer BetsManager of the
 * same name and return its completed-event-args result unchanged. Each Toto method first asks
 * SegmentsManager whether the Toto section is allowed. If it is not, the method builds an empty
 * result carrying a BL ForbiddenSection CallError and returns without calling the data layer.
 * Callers must therefore check the error on the result, not only catch exceptions.
 */
using Core.DL;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Core.BL.Managers
{
    public static partial class BetsManager
    {
        /// <summary>
        /// Unlike the Toto methods below, this has no section check and always goes to the data
        /// layer.
        /// </summary>
        public async static Task<GetFutureLiveEventsCompletedEventArgs> GetFutureLiveEventsTaskAsync(CancellationToken cancellationToken, bool isLive, DateTime start_date, string group_ids)
        {
            return await Core.DAL.BetsManager.GetFutureLiveEventsTaskAsync(cancellationToken, isLive, start_date, group_ids);
        }

        
        #region Toto
        /// <summary>
        /// The null is cast to Dictionary&lt;long, TotoItem&gt; so the compiler picks the
        /// constructor overload taking that type. The denied result has no items, a count of 0 and
        /// the ForbiddenSection error.
        /// </summary>
        public async static Task<GetTotoListCompletedEventArgs> GetTotoListTaskAsync(CancellationToken cancellationToken, bool isUpcoming, long pageSize, long pageNumber, string orderBy)
        {
            if (!SegmentsManager.IsSectionAllowed(SegmentsManager.AllowedSections.Toto))
            {
                return new GetTotoListCompletedEventArgs((Dictionary<long, TotoItem>)null, 0, new CallError(CallError.ErrorTypes.BL, (long)BLErrorCodes.ForbiddenSection, null, null, null, null));
            }

            return await DAL.BetsManager.GetTotoListTaskAsync(cancellationToken, isUpcoming, pageSize, pageNumber, orderBy);

        }

        /// <summary>
        /// Despite its name, this returns the same args type as GetTotoListTaskAsync. The data call
        /// it makes is GetTotoListDependenciesTaskAsync, keyed by a single id with language and
        /// currency.
        /// </summary>
        public async static Task<GetTotoListCompletedEventArgs> GetTotoBetsListTaskAsync(CancellationToken cancellationToken, long id, string lang, string currency_id)
        {
            if (!SegmentsManager.IsSectionAllowed(SegmentsManager.AllowedSections.Toto))
            {
                return new GetTotoListCompletedEventArgs((Dictionary<long, TotoItem>)null, 0, new CallError(CallError.ErrorTypes.BL, (long)BLErrorCodes.ForbiddenSection, null, null, null, null));
            }

            return await DAL.BetsManager.GetTotoListDependenciesTaskAsync(cancellationToken, id, lang,currency_id);

        }

        /// <summary>
        /// The match_ids and forecast_* arrays are passed to the data layer as given, with no
        /// length or null checks here.
        /// </summary>
        public async static Task<TotoCheckoutCompletedEventArgs> CheckoutTotoTaskAsync(CancellationToken cancellationToken, long code, decimal stake, long[] match_ids, long[] forecast_1_pos, long[] forecast_x_pos, 
            long[] forecast_2_pos, string currency_id, string lang, string source)
        {
            if (!SegmentsManager.IsSectionAllowed(SegmentsManager.AllowedSections.Toto))
            {
                // A denied checkout reports Status.GeneralError with an empty string. The
                // CallError is what tells it apart from other general errors.
                return new TotoCheckoutCompletedEventArgs(TotoCheckoutCompletedEventArgs.Status.GeneralError,"",
                    new CallError(CallError.ErrorTypes.BL, (long)BLErrorCodes.ForbiddenSection, null, null, null, null));
            }

            return await Core.DAL.BetsManager.TotoCheckoutTaskAsync(cancellationToken, code, stake, match_ids, forecast_1_pos, forecast_x_pos, forecast_2_pos, currency_id, lang, source);
        }

        public async static Task<GetTotoBetsCompletedEventArgs> GetTotoBetsTaskAsync(CancellationToken cancellationToken, long pageSize, long pageNumber, long totoTypeCode, long centralApiCode, string lang)
        {
            if (!SegmentsManager.IsSectionAllowed(SegmentsManager.AllowedSections.Toto))
            {
                // A denied request returns zeros for both numeric fields and null for the bets.
                return new GetTotoBetsCompletedEventArgs(0, 0, null, new CallError(CallError.ErrorTypes.BL, (long)BLErrorCodes.ForbiddenSection, null, null, null, null));
            }

            return await Core.DAL.BetsManager.GetTotoBetsTaskAsync(cancellationToken, pageSize, pageNumber, totoTypeCode, centralApiCode, lang);
        }

        public async static Task<GetTotoWinBetsCompletedEventArgs> GetTotoWinBetsTaskAsync(CancellationToken cancellationToken, long pageSize, long pageNumber, long id, string lang)
        {
            if (!SegmentsManager.IsSectionAllowed(SegmentsManager.AllowedSections.Toto))
            {
                // A denied request returns 0 and null alongside the ForbiddenSection error, so it
                // never reaches the data layer.
                return new GetTotoWinBetsCompletedEventArgs(0, null, new CallError(CallError.ErrorTypes.BL, (long)BLErrorCodes.ForbiddenSection, null, null, null, null));
            }

            return await Core.DAL.BetsManager.GetTotoWinBetsTaskAsync(cancellationToken, pageSize, pageNumber, id, lang);
        }
        #endregion
    }
}
