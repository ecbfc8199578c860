/*
 * Fetches toto-win bets for one sport, category, tournament and season through src, then hands the
 * result to GetTotoWinBetsCompletedAsync and returns its completion event args.
 */
using Core.BL;
using System;
using System.Net.Http;
using System.Threading;

using Core.BL.Managers;
using System.Threading.Tasks;
using Core.DL;
using WebSocket4Net;

namespace Core.DAL
{
    public partial class BetsManager
    {
        #region Events
        /// <summary>
        /// Its argument type belongs to the Core.BL.Managers BetsManager, a different class from
        /// this Core.DAL one despite the shared name.
        /// </summary>
        public delegate void WebSocketMessageReceivedEventHandler(Core.BL.Managers.BetsManager.WebSocketMessageReceivedEventArgs args);
        #endregion

        #region Event Handlers
        public async Task<Core.BL.Managers.BetsManager.GetTotoWinBetsCompletedEventArgs> GetTotoWinBetsAsync(CancellationToken cancellationToken, long sportId, long categoryId, long tournamentId, string seasonName)
        {
            var result = await this.src.GetTotoWinBets(cancellationToken, sportId, categoryId, tournamentId, seasonName);
            // Runs only after the fetch completes, since it needs its result; the cancellation
            // token is not passed to this step.
            var resultGetBetResultsCompletedEventArgs = await GetTotoWinBetsCompletedAsync(result);
            return resultGetBetResultsCompletedEventArgs;
        }
        #endregion
    }
}
