/*
 * Turns decoded WebSocket replies into WebSocketMessageReceivedEventArgs. ParseEventsNew reads up
 * to three optional sections of the reply: "T" builds a tournament-to-region lookup, which the
 * "chmps" and "O" sections then use to set each placeholder SportType id. Each entry in those two
 * sections goes to ParseCommonExtrasLine, which fills a groups dictionary that is then reordered
 * by Order. ParseWS_GetSports hands the reply to GetAllSports when "T" is present. Both report
 * exceptions through CallError.ProcessNotification and still return what was built so far, so a
 * null collection means its section was absent or parsing stopped before it.
 */
using Core.BL;
using Core.DL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Core.BL.Managers.BetsManager;

namespace Core.DAL
{
    public partial class BetsManager
    {
        #region WebSocket parsers

        public async Task<WebSocketMessageReceivedEventArgs> ParseEventsNew(WebSocketMessageRawDataReceivedEventArgs rawObject)
        {
            // Maps tournament id to region id. It is filled first because both later sections look
            // their keys up here.
            var liveTournaments = new Dictionary<long, long>();
            Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>> pregameTournaments = null;
            Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>> liveEvents = null;

            // StartNew with an async lambda yields a Task<Task>. The outer await only gets the
            // inner task, and the inner await waits for the whole body, so the three collections
            // are complete before the return reads them.
            await await Task.Factory.StartNew(async () => 
            {
                try
                {
                    if (rawObject.Reply.HasOptionalAttribute("T", typeof(Dictionary<string, object>))) //Live Events
                    {
                        var liveTournamentsDict = rawObject.Reply["T"] as Dictionary<string, object>;
                        foreach (var liveTournament in liveTournamentsDict)
                        {
                            long liveRegionId;
                            // A non-numeric region key skips that region's whole list. Ids that
                            // are not boxed longs are skipped one by one below.
                            if (long.TryParse(liveTournament.Key, out liveRegionId))
                                foreach (var tournamentId in liveTournament.Value as List<object>)
                                {
                                    if (!(tournamentId is long)) continue;
                                    var liveTournamentId = (long)tournamentId;
                                    // A duplicate tournament id keeps the first region seen, e.g.
                                    // {"5":[100],"7":[100]} maps 100 to 5 when "5" is enumerated
                                    // first.
                                    if (!liveTournaments.ContainsKey(liveTournamentId))
                                        liveTournaments.Add(liveTournamentId, liveRegionId);
                                }
                        }

                    }

                    if (rawObject.Reply.HasOptionalAttribute("chmps", typeof(Dictionary<string, object>)))
                    {
                        pregameTournaments = new Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>>();
                        var pregameSports = rawObject.Reply["chmps"] as Dictionary<string, object>;
                        foreach (var sport in pregameSports)
                        {
                            // Unlike the TryParse above, a non-numeric key throws here, and the
                            // catch then ends all remaining parsing, including "O".
                            long sportId = long.Parse(sport.Key);
                            // The sport key is looked up as a tournament id: with "T" {"3":[42]}
                            // and "chmps" key "42" the SportType id is 3, otherwise 0.
                            var regionRow = new SportType(liveTournaments.ContainsKey(sportId) ? liveTournaments[sportId] : 0, string.Empty);
                            var championship = new Championship(0, string.Empty, regionRow);
                            string logPrefix = string.Format("live events [RegionId={0}]", sport.Key);
                            SportEvent eventRow = null;

                            eventRow = new SportEvent(sportId, string.Empty, null, championship);

                            var groups = new Dictionary<long, SportEvent.GroupsContainer>();

                            // Fills groups in place. Entries are awaited one after another, so
                            // results are added in the reply's enumeration order.
                            await BetsManager._me.ParseCommonExtrasLine(groups, sport.Value as Dictionary<string, object>, logPrefix, eventRow, rawObject);

                            // Rebuilds the dictionary so that enumeration follows ascending Order,
                            // keyed by each container's Id. Two containers with the same Id make
                            // ToDictionary throw.
                            groups = groups.Values.OrderBy(i => i.Order).ToDictionary(i => i.Id);

                            pregameTournaments.Add(eventRow.Id, groups);

                            eventRow = null;
                        }
                    }

                    // Live events use the same steps as "chmps", keyed by the "O" region key.
                    if (rawObject.Reply.HasOptionalAttribute("O", typeof(Dictionary<string, object>)))
                    {
                        liveEvents = new Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>>();

                        var liveRegions = rawObject.Reply["O"] as Dictionary<string, object>;
                        foreach (var liveRegion in liveRegions)
                        {
                            var region_id = long.Parse(liveRegion.Key);
                            var regionRow = new SportType(liveTournaments.ContainsKey(region_id) ? liveTournaments[region_id] : 0, string.Empty);
                            var championship = new Championship(0, string.Empty, regionRow);

                            SportEvent eventRow = null;
                            string logPrefix = string.Format("live events [RegionId={0}]", liveRegion.Key);

                            eventRow = new SportEvent(region_id, string.Empty, null, championship);

                            var groups = new Dictionary<long, SportEvent.GroupsContainer>();

                            await BetsManager._me.ParseCommonExtrasLine(groups, liveRegion.Value as Dictionary<string, object>, logPrefix, eventRow, rawObject);
                            groups = groups.Values.OrderBy(i => i.Order).ToDictionary(i => i.Id);


                            liveEvents.Add(eventRow.Id, groups);
                            eventRow = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only the message is reported. Nothing is rethrown, so callers get partial or
                    // null collections rather than an exception.
                    CallError.ProcessNotification(rawObject.Url, ex.Message);
                }
            });

            // The raw object's Error is passed through unchanged alongside the parsed collections.
            return new WebSocketMessageReceivedEventArgs(liveEvents, pregameTournaments, rawObject, rawObject.Error);
        }

        public async Task<WebSocketMessageReceivedEventArgs> ParseWS_GetSports(WebSocketMessageRawDataReceivedEventArgs rawObject)
        {
            Dictionary<long, SportType> sports = null;
            try
            {
                if (rawObject.Reply.HasOptionalAttribute("T", typeof(Dictionary<string, object>)))
                {
                    var dictSport = await BetsManager._me.GetAllSports(rawObject, false);
                    sports = dictSport.Reply;
                }
            }
            catch (Exception ex)
            {
                CallError.ProcessNotification(rawObject.Url, ex.Message);
            }

            // The error argument is null here, even when an exception was reported.
            return new WebSocketMessageReceivedEventArgs(sports, rawObject, null);
        }
        #endregion
    }
}
