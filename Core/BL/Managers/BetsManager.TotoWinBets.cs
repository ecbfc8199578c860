/*
 * Fetches Toto win bets for an account, returning an error result without reaching the data layer
 * when the Toto section isn't allowed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Core.DL;

namespace Core.BL.Managers
{
    public static partial class BetsManager
    {
        public static async Task<GetTotoWinBetsCompletedEventArgs> GetTotoWinBetsAsync(CancellationToken token, long agencyId, long accountId, long numBets, string skip = null)
        {
            // On refusal the result carries zero, null and a BL error with code 6.
            if (!SegmentsManager.IsSectionAllowed(SegmentsManager.AllowedSections.Toto))
                return new GetTotoWinBetsCompletedEventArgs(0, null, new CallError(CallError.ErrorTypes.BL, 6L, null, null, null, null));

            // Every argument, including a null skip, passes through unchanged.
            return await Core.DAL.BetsManager.GetTotoWinBetsAsync(token, agencyId, accountId, numBets, skip);
        }
    }
}
