/*
 * Runs toto queries, future live-event queries and toto checkout as two-step pipelines. Each
 * method awaits the matching call on _me.src with its arguments forwarded unchanged, then awaits
 * the matching Process method on _me with that raw result and returns what it produces. No state
 * is kept here between calls.
 */
using Core.DL;
using System;
using System.Threading;
using System.Threading.Tasks;
using ManagerEvents = Core.BL.Managers.BetsManager;

namespace Core.DAL
{
	public partial class BetsManager
	{
		public async Task<ManagerEvents.GetFutureLiveEventsCompletedEventArgs> GetFutureLiveEventsTask(CancellationToken cancellationToken, bool checkVersion, DateTime date, string eventPartId = null)
		{
			// The token reaches only this fetch step; processing runs without it. An omitted
			// eventPartId stays null.
			var apiCallCompleteEventArgs = await _me.src.GetFutureLiveEventsTask(cancellationToken, checkVersion, date, eventPartId);
			var m = await _me.ProcessEventList(apiCallCompleteEventArgs);
			return m;
		}
		public async Task<ManagerEvents.GetTotoBetsCompletedEventArgs> GetTotoBets(CancellationToken cancellationToken, long sportId, long regionId, long competitionId, long matchId, string filter)
		{
			var apiCallCompleteEventArgs = await _me.src.GetTotoBets(cancellationToken, sportId, regionId, competitionId, matchId, filter);
			var m = await _me.ProcessTotoBets(apiCallCompleteEventArgs);
			return m;
		}
		public async Task<ManagerEvents.GetTotoListCompletedEventArgs> GetTotoBetsListTask(CancellationToken cancellationToken, long totoId, string filter, string jackPotId = null)
		{
			var apiCallCompleteEventArgs = await _me.src.GetTotoBetsListTask(cancellationToken, totoId, filter, jackPotId);
			var m = await _me.ProcessTotoBetsList(apiCallCompleteEventArgs);
			return m;
		}
		public async Task<ManagerEvents.GetTotoListCompletedEventArgs> GetTotoListTask(CancellationToken cancellationToken, bool checkVersion, long sportId, long languageId, string eventPartId = null)
		{
			var apiCallCompleteEventArgs = await _me.src.GetTotoListTask(cancellationToken, checkVersion, sportId, languageId, eventPartId);
			var m = await _me.ProcessTotoList(apiCallCompleteEventArgs);
			return m;
		}

		/// <summary>
		/// The arrays and strings go to the source exactly as given, with no length or null checks
		/// here.
		/// </summary>
		public async Task<ManagerEvents.TotoCheckoutCompletedEventArgs> TotoCheckoutTask(CancellationToken cancellationToken, long totoZipId, decimal stake, long[] setId, long[] ticketIds, long[] totalCombos, long[] validForBetslips, string first, string second, string finalResult)
		{
			var apiCallCompleteEventArgs = await _me.src.TotoCheckoutTask(cancellationToken, totoZipId, stake, setId, ticketIds, totalCombos, validForBetslips, first, second, finalResult);
			var m = await _me.ProcessTotoCheckout(apiCallCompleteEventArgs);
			return m;
		}
	}
}
