/*
 * Offline and live event payloads are fetched in three awaited steps: a request through
 * BetsManager._me.src returns an ApiCallCompletedEventArgs, BetsManager.HandleResponse receives it
 * along with the client string, and then it is parsed into a result type. Offline queries go
 * through ParsePayloadOfflineEvents, and live queries go through ParsePayloadLiveEventsDetailed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Common;
using Core.BL;
using Core.BL.Managers;
using Core.Common;
using Core.DL;
using Core.Helper;
using Newtonsoft.Json;
using SQLite;

namespace Core.DAL
{
	public partial class BetsManager
	{
		/// <summary>
		/// The cancellation token is passed only to the source request, so once the response has
		/// arrived, cancelling it no longer affects the handling or parsing steps.
		/// </summary>
		public async Task<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> GetOfflineChampionshipPayload(CancellationToken ct, long[] sportIds, bool isAnnounce, string client)
		{
			ApiCallCompletedEventArgs offlineEventsTask = await BetsManager._me.src.GetOfflineEventsBySportTask(ct, sportIds, isAnnounce, client);
			// Parsing starts only after HandleResponse completes on the same response object, and
			// an exception from either awaited call passes straight out to the caller.
			await BetsManager.HandleResponse(client, offlineEventsTask);
		    return await BetsManager._me.ParsePayloadOfflineEvents(offlineEventsTask, null);
		}

		public async Task<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> GetOfflineChampPayload(CancellationToken ct, long[] champIds, bool isAnnounce, string client)
		{
			ApiCallCompletedEventArgs offlineEventsTask = await BetsManager._me.src.GetOfflineEventsByChampTask(ct, champIds, isAnnounce, client);
			await BetsManager.HandleResponse(client, offlineEventsTask);
		    return await BetsManager._me.ParsePayloadOfflineEvents(offlineEventsTask, null);
		}

	    public async Task<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> GetOfflinePayload(CancellationToken ct, string client)
		{
			ApiCallCompletedEventArgs offlineEventsTask = await BetsManager._me.src.GetOfflineEventsTask(ct, client);
			await BetsManager.HandleResponse(client, offlineEventsTask);
		    return await BetsManager._me.ParsePayloadOfflineEvents(offlineEventsTask, null);
		}

	    /// <summary>
	    /// This live variant filters by sport IDs only and always passes true to the detailed
	    /// parse.
	    /// </summary>
	    public async Task<SportTypePayloadCompletedEventArgs> GetLivePayloadBySport(CancellationToken ct, long[] sportIds, string client)
		{
			ApiCallCompletedEventArgs liveEventsTask = await BetsManager._me.src.GetLiveEventsBySportTask(ct, sportIds, client);
			await BetsManager.HandleResponse(client, liveEventsTask);
			SportTypePayloadCompletedEventArgs result = await BetsManager._me.ParsePayloadLiveEventsDetailed(liveEventsTask, true);
			return result;
		}

	    /// <summary>
	    /// This overload forwards champId to the same source request, and its handling and parsing
	    /// match the other overload.
	    /// </summary>
	    public async Task<SportTypePayloadCompletedEventArgs> GetLivePayloadBySport(CancellationToken ct, long[] sportIds, long champId, string client)
		{
			ApiCallCompletedEventArgs offlineEventsTask = await BetsManager._me.src.GetLiveEventsBySportTask(ct, sportIds, client, champId);
			await BetsManager.HandleResponse(client, offlineEventsTask);
			SportTypePayloadCompletedEventArgs result = await BetsManager._me.ParsePayloadLiveEventsDetailed(offlineEventsTask, true);
			return result;
		}
	}
}
