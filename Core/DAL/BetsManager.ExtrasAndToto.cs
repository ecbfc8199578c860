/*
 * Exposes awaitable versions of the offline-extras, future-live-event and toto operations by
 * running each matching synchronous method of this class on a thread-pool thread with Task.Run and
 * handing back its completed-event-args result. Every method except the toto win-bets one forwards
 * its arguments to the synchronous method of the same name ending in Task. The win-bets method
 * instead calls GetTotoWinBetsAsync on the _me instance. The result types are nested in
 * Core.BL.Managers.BetsManager and are written in full, because the bare name BetsManager here
 * means this class.
 */
using System;


using Core.BL;
using System.Threading;
using System.Threading.Tasks;
using fastJSON;
using System.Net.Http;
using System.Net.Http.Headers;
using Core.BL.Managers;

namespace Core.DAL
{
	public partial class BetsManager
	{
		#region GetOfflineExtras
		/// <summary>
		/// The token is passed to the synchronous method, not to Task.Run, so the work is always
		/// scheduled and only the inner method can react to cancellation.
		/// </summary>
		public static async Task<Core.BL.Managers.BetsManager.GetExtrasCompletedEventArgs> GetOfflineExtrasTaskAsync(CancellationToken token, long[] eventId, string LangIso3)
		{
			return await Task.Run(delegate
			{
				return BetsManager.GetOfflineExtrasTask(token, eventId, LangIso3);
			});
		}
		#endregion
		#region GetOfflineEventsWithExtras
		/// <summary>
		/// Takes the same arguments as the by-event variant below but calls a different synchronous
		/// method.
		/// </summary>
		public static async Task<BasePayloadCompletedEventArgs<SportType>> GetOfflineEventsWithExtrasTaskAsync(CancellationToken token, long[] eventId, long timeStamp, string LangIso3)
		{
			return await Task.Run(delegate
			{
				return BetsManager.GetOfflineEventsWithExtrasTask(token, eventId, timeStamp, LangIso3);
			});
		}
		#endregion
		#region GetOfflineEventsWithExtrasByEvent
		public static async Task<BasePayloadCompletedEventArgs<SportType>> GetOfflineEventsWithExtrasByEventTaskAsync(CancellationToken token, long[] eventId, long timeStamp, string LangIso3)
		{
			return await Task.Run(delegate
			{
				return BetsManager.GetOfflineEventsWithExtrasByEventTask(token, eventId, timeStamp, LangIso3);
			});
		}
		#endregion
		#region GetFutureLiveEvents
		/// <summary>
		/// The flag and the date are passed through unchanged, so any filtering by date happens in
		/// GetFutureLiveEventsTask.
		/// </summary>
		public static async Task<Core.BL.Managers.BetsManager.GetFutureLiveEventsCompletedEventArgs> GetFutureLiveEventsTaskAsync(CancellationToken token, bool ShowEventsAfterDate, DateTime date, string LangIso3)
		{
			return await Task.Run(delegate
			{
				return BetsManager.GetFutureLiveEventsTask(token, ShowEventsAfterDate, date, LangIso3);
			});
		}
		#endregion
		#region GetTotoList
		/// <summary>
		/// Both toto-list methods return GetTotoListCompletedEventArgs. This one selects the list
		/// by stage and toto ids, while the dependencies variant selects it by toto id and game id.
		/// </summary>
		internal static async Task<Core.BL.Managers.BetsManager.GetTotoListCompletedEventArgs> GetTotoListTaskAsync(CancellationToken token, bool ShowMainEvent, long StageId, long TotoId, string LangIso3)
		{
			return await Task.Run(delegate
			{
				return BetsManager.GetTotoListTask(token, ShowMainEvent, StageId, TotoId, LangIso3);
			});
		}
		#endregion
		#region GetTotoListDependencies
		internal static async Task<Core.BL.Managers.BetsManager.GetTotoListCompletedEventArgs> GetTotoListDependenciesTaskAsync(CancellationToken token, long TotoId, string LangIso3, string GameId)
		{
			return await Task.Run(delegate
			{
				return BetsManager.GetTotoListDependenciesTask(token, TotoId, LangIso3, GameId);
			});
		}
		#endregion
		#region TotoCheckout
		/// <summary>
		/// The four id arrays are forwarded as given, so any check that they match in length is
		/// left to TotoCheckoutTask.
		/// </summary>
		internal static async Task<Core.BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs> TotoCheckoutTaskAsync(CancellationToken token, long CustomerId, decimal Stake, long[] EventIds, long[] MarketIds, long[] SelectionIds, long[] TypeIds, string LangIso3, string clientorigin, string devicetype)
		{
			return await Task.Run(delegate
			{
				return BetsManager.TotoCheckoutTask(token, CustomerId, Stake, EventIds, MarketIds, SelectionIds, TypeIds, LangIso3, clientorigin, devicetype);
			});
		}
		#endregion
		#region GetTotoBetsTaskAsync
		/// <summary>
		/// The range bounds and the type are longs passed straight through to GetTotoBetsTask.
		/// </summary>
		internal static async Task<Core.BL.Managers.BetsManager.GetTotoBetsCompletedEventArgs> GetTotoBetsTaskAsync(CancellationToken token, long CustomerId, long from, long to, long type, string LangIso3)
		{
			return await Task.Run(delegate
			{
				return BetsManager.GetTotoBetsTask(token, CustomerId, from, to, type, LangIso3);
			});
		}
		#endregion
		#region GetTotoWinBets
		/*** GetTotoWinBets ***/
		internal static async Task<Core.BL.Managers.BetsManager.GetTotoWinBetsCompletedEventArgs> GetTotoWinBetsTaskAsync(CancellationToken token, long CustomerId, long from, long to, string LangIso3)
		{
			Core.BL.Managers.BetsManager.GetTotoWinBetsCompletedEventArgs getTotoWinBetsCompletedEventArgs = default(Core.BL.Managers.BetsManager.GetTotoWinBetsCompletedEventArgs);
			// Task.Run runs the call to _me on a thread-pool thread. The delegate's result is
			// typed as the event args, so awaiting this task yields them.
			Task<Core.BL.Managers.BetsManager.GetTotoWinBetsCompletedEventArgs> awaiter = Task.Run(delegate
			{
				return _me.GetTotoWinBetsAsync(token, CustomerId, from, to, LangIso3);
			});
			// Awaiting also rethrows any exception raised inside GetTotoWinBetsAsync.
			getTotoWinBetsCompletedEventArgs = await awaiter;
			Core.BL.Managers.BetsManager.GetTotoWinBetsCompletedEventArgs result = getTotoWinBetsCompletedEventArgs;
			getTotoWinBetsCompletedEventArgs = default(Core.BL.Managers.BetsManager.GetTotoWinBetsCompletedEventArgs);
			return result;
		}
		#endregion
	}
}
