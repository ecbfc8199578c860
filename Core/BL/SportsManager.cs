using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.BL.Managers;
using Core.DL;

namespace Core.BL
{
	/// <summary>
	/// Fetches one event of the live or the pre-match line by its id, for the screens that follow a
	/// single event. A reply that lacks the event, or fails, gives null.
	/// </summary>
	public class SportsManager
	{
		static readonly SportsManager instance = new SportsManager();

		public static SportsManager GetInstance()
		{
			return instance;
		}

		public async Task<SportEvent> RetrieveInPlayEvent(long sportTypeId, long regionId, long eventId)
		{
			var reply = await BetsManager.GetLiveEventsDetailedTaskAsync(CancellationToken.None, 0L, new[] { eventId }, LanguageMapper.CurrentLanguage);
			return reply.Error == null ? FindEvent(reply.NewOrModifiedItems, eventId) : null;
		}

		/// <summary>
		/// The line type says which line the event is shown in; the event is looked up in the
		/// pre-match line of its sport either way.
		/// </summary>
		public async Task<SportEvent> RetrieveLineEvent(long sportTypeId, long regionId, long eventId, int lineType)
		{
			var reply = await BetsManager.GetOfflineEventsBySportTaskAsync(CancellationToken.None, new[] { sportTypeId }, true, LanguageMapper.CurrentLanguage);
			return reply.Error == null ? FindEvent(reply.Reply, eventId) : null;
		}

		/// <summary>
		/// The live event again, with fresh values.
		/// </summary>
		public Task<SportEvent> RefreshEvents(long sportTypeId, long regionId, long eventId)
		{
			return RetrieveInPlayEvent(sportTypeId, regionId, eventId);
		}

		static SportEvent FindEvent(Dictionary<long, SportType> sports, long eventId)
		{
			return sports?.Values.SelectMany(sport => sport.Championships.Values)
				.SelectMany(championship => championship.Events.Values)
				.FirstOrDefault(sportEvent => sportEvent.Id == eventId);
		}
	}
}
