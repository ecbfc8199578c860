// Part of the backend stand-in: the live scores screen's call. Live scores are the live events of the "sports"
// key, with their "score" and "status".
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Core.DAL;
using Core.DL;

namespace Server
{
	public sealed partial class BackendServer
	{
		partial void RegisterLiveRoutes()
		{
			Route(BaseSource.API_METHOD_GET_LIVESCORES, request => Ok(LiveScores()));
		}

		/// <summary>
		/// The live scores: every live event by sport and championship, with its score and status, and the modify
		/// date. The delta the client asks for is answered whole, as a snapshot.
		/// </summary>
		private Dictionary<string, object> LiveScores()
		{
			var sports = new Dictionary<string, object>();
			lock (State.Lock)
			{
				foreach (var sport in Events().Where(e => Live(e.Event)).GroupBy(e => e.Sport))
				{
					var championships = sport.GroupBy(e => e.Championship).ToDictionary(c => (string)c.Key["id"], c => (object)new Dictionary<string, object>
					{
						{ OldScoresParseHelper.BackendChampionshipIdAttribute, (long)c.Key["id"] },
						{ OldScoresParseHelper.BackendChampionshipNameAttribute, (string)c.Key["name"] },
						{ OldScoresParseHelper.BackendSportEvents, c.ToDictionary(e => (string)e.Event["id"], e => (object)new Dictionary<string, object>
							{
								{ OldScoresParseHelper.BackendSportEventIdAttribute, (long)e.Event["id"] },
								{ OldScoresParseHelper.BackendSportEventT1Attribute, (string)e.Event["team1"] },
								{ OldScoresParseHelper.BackendSportEventT2Attribute, (string)e.Event["team2"] },
								{ OldScoresParseHelper.BackendSportEventScoreAttribute, (string)e.Event["score"] ?? "0:0" },
								{ OldScoresParseHelper.BackendSportEventStatusAttribute, 1L },
								{ OldScoresParseHelper.BackendLiveSportEventBeginTimeAttribute, Start((long)e.Event["start"]).ToString("yyyy-MM-dd'T'HH:mm:ss'+00:00'", CultureInfo.InvariantCulture) }
							}) }
					});
					sports[(string)sport.Key["id"]] = new Dictionary<string, object>
					{
						{ OldScoresParseHelper.BackendSportIdAttribute, (long)sport.Key["id"] },
						{ OldScoresParseHelper.BackendSportNameAttribute, (string)sport.Key["name"] },
						{ OldScoresParseHelper.BackendChampionshipsArray, championships }
					};
				}
				return new Dictionary<string, object> { { OldScoresParseHelper.BackendSportsArray, sports }, { OldScoresParseHelper.BackendLiveModifyDateAttribute, State.ModifyDate } };
			}
		}
	}
}
