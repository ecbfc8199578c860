/*
 * Turns an API reply into a dictionary of sports keyed by id, each carrying its championships and
 * their events, all read from nested string-keyed dictionaries. GetSportsAsync runs the parse on a
 * task-pool task and awaits it. It reads sports, then each sport's championships, then each
 * championship's events, and sorts events, then championships, then the sports themselves. Parse
 * failures are caught at each nesting level and reported through CallError with the call's Url, so
 * a bad entry drops only itself and whatever of its children had not yet been parsed.
 * GetSportsAsync2 awaits the same parse and pairs its result with the call's error.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using GetSportsCompletedEventArgs = Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs;

namespace Core.DAL
{
    public partial class BetsManager
    {
        /// <summary>
        /// Initiate getting all info about sports, championships and match lines
        /// </summary>
        /// <returns>
        /// Sorted list of sports, or null on error
        /// </returns>
        public async Task<Dictionary<long, SportType>> GetSportsAsync(ApiCallCompletedEventArgs apiCallCompletedEventArgs)
        {
            // Stays null when the call reported an error, so callers get null in that case rather
            // than an empty dictionary.
            Dictionary<long, SportType> sportsById = null;

            if (apiCallCompletedEventArgs.Error == null)
            {
                // The lambda assigns the captured sportsById; awaiting the task ensures that
                // assignment has finished before the return at the end of the method reads it.
                await Task.Factory.StartNew(() =>
                {
                    // Begin times must match this pattern exactly under the invariant culture; for
                    // example a value that lacks the seconds part makes ParseExact throw.
                    const string dateFormat = "yyyy-MM-dd HH:mm:ss";
                    const string command = "";

                    try
                    {
                        // Created before the Sport check, so a reply without that optional
                        // attribute yields an empty, unsorted dictionary rather than null.
                        sportsById = new Dictionary<long, SportType>();

                        var culture = CultureInfo.InvariantCulture;

                        if (BaseParser.HasOptionalAttribute(apiCallCompletedEventArgs.Reply, RepliedSport.Type.Sport, typeof(Dictionary<string, object>), command))
                        {
                            // Each entry's key is not used; the sport id comes from the Id
                            // attribute inside the entry's value.
                            foreach (var rsEntry in (Dictionary<string, object>)apiCallCompletedEventArgs.Reply[RepliedSport.Type.Sport])
                            {
                                // Per-sport guard: an exception reports its message and moves on
                                // to the next sport, and sports already added stay in the result.
                                try
                                {
                                    long sportId = 0;
                                    var err = "";
                                    SportType sport = null;

                                    BaseParser.CheckAttribute(rsEntry.Value, RepliedSport.Id, typeof(long), command);
                                    // The direct cast relies on CheckAttribute having confirmed
                                    // that Id is present and of type long.
                                    sportId = (long)((Dictionary<string, object>)rsEntry.Value)[RepliedSport.Id];

                                    // err prefixes every message about this sport, and the
                                    // championship and event levels append to it, so a reported
                                    // failure identifies the sport, championship and event
                                    // involved.
                                    err = String.Format(RepliedSport.Sport, sportId);

                                    BaseParser.CheckAttribute(rsEntry.Value, RepliedSport.Name, typeof(string), err);

                                    // Create new sport
                                    sport = new SportType(sportId, Convert.ToString(((Dictionary<string, object>)rsEntry.Value)[RepliedSport.Name]));

                                    // An entry in PopularSportsSortingOverride takes precedence,
                                    // and the reply's Order is read only when no override exists;
                                    // if neither is present, Order keeps whatever the constructor
                                    // set.
                                    if (PopularSportsSortingOverride.ContainsKey(sport.Id))
                                        sport.Order = PopularSportsSortingOverride[sport.Id];
                                    else
                                    {
                                        if (BaseParser.HasOptionalAttribute(rsEntry.Value, RepliedSport.Order, typeof (long), err))
                                            sport.Order = (long)((Dictionary<string, object>)rsEntry.Value)[RepliedSport.Order];
                                    }

                                    // Added before the championships are parsed, so the sport
                                    // stays in the result even if its Generic data fails
                                    // afterwards. Add throws on a duplicate id; the per-sport
                                    // catch reports it and the first sport with that id is kept.
                                    sportsById.Add(sport.Id, sport);

                                    // Parse generic stats
                                    BaseParser.CheckAttribute(rsEntry.Value, RepliedSport.Generic, typeof(Dictionary<string, object>), err);

                                    // The as-cast follows a CheckAttribute call on Generic with
                                    // the dictionary type, so the loop expects a dictionary here.
                                    foreach (var championshipEntry in ((Dictionary<string, object>)rsEntry.Value)[RepliedSport.Generic] as Dictionary<string, object>)
                                    {
                                        // Per-championship guard: a failure skips the rest of this
                                        // championship, including its SortEvents call, but the
                                        // other championships of the sport are still parsed.
                                        try
                                        {
                                            var c_err = err + String.Format(RepliedChampionship.Championship, championshipEntry.Key);

                                            // Rejects entries that are not nested dictionaries,
                                            // naming the key and the actual runtime type instead
                                            // of letting the casts below fail with a generic
                                            // message.
                                            if (!(championshipEntry.Value is Dictionary<string, object>))
                                            {
                                                throw new Exception(String.Format(RepliedChampionship.Exception, championshipEntry.Key, championshipEntry.Value.GetType()));
                                            }

                                            // Championship info
                                            long championshipId = 0;
                                            BaseParser.CheckAttribute(championshipEntry.Value, RepliedChampionship.Id, typeof(long), c_err);
                                            // The id inside the entry is used, not the entry's
                                            // key; the key only appears in error messages.
                                            championshipId = (long)((Dictionary<string, object>)championshipEntry.Value)[RepliedChampionship.Id];

                                            BaseParser.CheckAttribute(championshipEntry.Value, RepliedChampionship.Name, typeof(string), c_err);
                                            Championship championship = new Championship
                                                (
                                                    id   : championshipId,
                                                    name : Convert.ToString(((Dictionary<string, object>)championshipEntry.Value)[RepliedChampionship.Name]),
                                                    sport: sport
                                                );

                                            // Popularity is optional; when it is absent, the
                                            // championship keeps its default popularity.
                                            if (BaseParser.HasOptionalAttribute(championshipEntry.Value, RepliedChampionship.Popularity, typeof(long), c_err))
                                                championship.Popularity = (Int64)((Dictionary<string, object>)championshipEntry.Value)[RepliedChampionship.Popularity];

                                            // Parse a list of events of this championship

                                            BaseParser.CheckAttribute(championshipEntry.Value, RepliedChampionship.Events, typeof(Dictionary<string, object>), c_err);
                                            foreach (var match in ((Dictionary<string, object>)championshipEntry.Value)[RepliedChampionship.Events] as Dictionary<string, object>)
                                            {
                                                // Per-event guard: only this event is dropped when
                                                // one of its required fields is missing or
                                                // malformed, and the remaining events continue.
                                                try
                                                {
                                                    var ce_err = c_err + String.Format(RepliedEvent.Event, match.Key);

                                                    long matchId = 0;
                                                    BaseParser.CheckAttribute(match.Value, RepliedEvent.Id, typeof(long), ce_err);
                                                    matchId = (long)((Dictionary<string, object>)match.Value)[RepliedEvent.Id];

                                                    // Defaults to an empty string when EventGroup is
                                                    // absent, whereas a missing Name is passed to the
                                                    // constructor as null.
                                                    string matchEventGroup = "";
                                                    if (BaseParser.HasOptionalAttribute(match.Value, RepliedEvent.EventGroup, typeof(string), ce_err))
                                                    {
                                                        matchEventGroup = Convert.ToString(((Dictionary<string, object>)match.Value)[RepliedEvent.EventGroup]);
                                                    }

                                                    SportEvent se;
                                                    if (BaseParser.HasOptionalAttribute(match.Value, RepliedEvent.Name, typeof(string), ce_err))
                                                    {
                                                        se = new SportEvent(matchId, matchEventGroup, Convert.ToString(((Dictionary<string, object>)match.Value)[RepliedEvent.Name]), championship);
                                                    }
                                                    else
                                                    {
                                                        se = new SportEvent(matchId, matchEventGroup, null, championship);
                                                    }


                                                    if (BaseParser.HasOptionalAttribute(match.Value, RepliedEvent.StatLink, typeof(string), ce_err))
                                                        se.StatLink = Convert.ToString(((Dictionary<string, object>)match.Value)[RepliedEvent.StatLink]);

                                                    // Only the exact value 1 counts as true here; 0, 2
                                                    // or any other number gives false.
                                                    if (BaseParser.HasOptionalAttribute(match.Value, RepliedEvent.IsExistsInOfflineEvents, typeof(long), ce_err))
                                                        se.IsExistsInOfflineEvents = ((long) ((Dictionary<string, object>) match.Value)[RepliedEvent.IsExistsInOfflineEvents] == 1);

                                                    if (BaseParser.HasOptionalAttribute(match.Value, RepliedEvent.BeginTimeUnixtimestamp, typeof(long), ce_err))
                                                        se.BeginTimeUnixtimestamp = (long) ((Dictionary<string, object>) match.Value)[RepliedEvent.BeginTimeUnixtimestamp];

                                                    // BeginTime is required, unlike
                                                    // BeginTimeUnixtimestamp above; both fields are set
                                                    // when the reply carries both.
                                                    BaseParser.CheckAttribute(match.Value, RepliedEvent.BeginTime, typeof(string), ce_err);
                                                    try
                                                    {
                                                        se.BeginTime = DateTime.ParseExact(Convert.ToString(((Dictionary<string, object>) match.Value)[RepliedEvent.BeginTime]), dateFormat, culture);
                                                    }
                                                    catch (Exception ce)
                                                    {
                                                        // Rewraps the parse failure so the message carries
                                                        // the sport, championship and event context together
                                                        // with the original reason.
                                                        throw new Exception(String.Format(RepliedEvent.ExtendedTimeException, ce_err, ce.Message));
                                                    }

                                                    if (BaseParser.HasOptionalAttribute(match.Value, RepliedEvent.NumSort, typeof(long), ce_err))
                                                        se.NumSort = (long) ((Dictionary<string, object>) match.Value)[RepliedEvent.NumSort];

                                                    // Unlike the flags that compare with 1, any non-zero
                                                    // value marks the event online, so a value of 2
                                                    // gives true here.
                                                    if (BaseParser.HasOptionalAttribute(match.Value, RepliedEvent.IsOnline, typeof(long), ce_err))
                                                        se.IsOnline = ((long) ((Dictionary<string, object>) match.Value)[RepliedEvent.IsOnline] != 0 ? true : false);

                                                    if (BaseParser.HasOptionalAttribute(match.Value, RepliedEvent.Score, typeof(string), ce_err))
                                                    {
                                                        var score = Convert.ToString(((Dictionary<string, object>) match.Value)[RepliedEvent.Score]);

                                                        // Score, Comment and TvChannel ignore
                                                        // whitespace-only text, whereas AdditionalScore and
                                                        // IntermediateScores below skip only null or empty
                                                        // text, so a value made of spaces is stored for
                                                        // those two.
                                                        if (!String.IsNullOrWhiteSpace(score))
                                                            se.Score = score;
                                                    }

                                                    if (BaseParser.HasOptionalAttribute(match.Value, RepliedEvent.AdditionalScore, typeof(string), ce_err))
                                                    {
                                                        var score = Convert.ToString(((Dictionary<string, object>) match.Value)[RepliedEvent.AdditionalScore]);

                                                        if (!String.IsNullOrEmpty(score))
                                                            se.AdditionalScore = score;
                                                    }

                                                    if (BaseParser.HasOptionalAttribute(match.Value, RepliedEvent.IntermediateScores, typeof(string), ce_err))
                                                    {
                                                        var scores = Convert.ToString(((Dictionary<string, object>) match.Value)[RepliedEvent.IntermediateScores]);

                                                        if (!String.IsNullOrEmpty(scores))
                                                            se.IntermediateScores = scores;
                                                    }

                                                    if (BaseParser.HasOptionalAttribute(match.Value, RepliedEvent.Comment, typeof(string), ce_err))
                                                    {
                                                        var comment = Convert.ToString(((Dictionary<string, object>)match.Value)[RepliedEvent.Comment]);

                                                        if (!String.IsNullOrWhiteSpace(comment))
                                                            se.Comment = comment;
                                                    }

                                                    if (BaseParser.HasOptionalAttribute(match.Value, RepliedEvent.TvChannel, typeof(string), ce_err))
                                                    {
                                                        var tvCh = Convert.ToString(((Dictionary<string, object>)match.Value)[RepliedEvent.TvChannel]);

                                                        if (!String.IsNullOrWhiteSpace(tvCh))
                                                            se.TvChannel = tvCh;
                                                    }

                                                    // Extras is optional; when present, the number is
                                                    // copied as-is into ExtrasCount.
                                                    if (BaseParser.HasOptionalAttribute(match.Value, RepliedEvent.Extras, typeof (long), ce_err))
                                                    {
                                                        var extras = (long)((Dictionary<string, object>)match.Value)[RepliedEvent.Extras];
                                                        se.ExtrasCount = extras;
                                                    }

                                                    if (BaseParser.HasOptionalAttribute(match.Value, RepliedEvent.Order, typeof (long), ce_err))
                                                    {
                                                        se.Order = (long) ((Dictionary<string, object>) match.Value)[RepliedEvent.Order];
                                                    }

                                                    // BettingStatus is required; the long is cast to the
                                                    // event's status enum, and any failure during that
                                                    // cast is rethrown with the event context.
                                                    BaseParser.CheckAttribute(match.Value, RepliedEvent.BettingStatus, typeof(long), ce_err);
                                                    try
                                                    {
                                                        se.BettingStatus = (SportEvent.EventBettingStatus) (Int64) ((Dictionary<string, object>) match.Value)[RepliedEvent.BettingStatus];
                                                    }
                                                    catch (Exception)
                                                    {
                                                        throw new Exception(String.Format(RepliedEvent.BettingStatusException, ce_err));
                                                    }

                                                    if (BaseParser.HasOptionalAttribute(match.Value, RepliedEvent.IsOdinarsOnly, typeof(long), ce_err))
                                                    {
                                                        // Same rule as IsExistsInOfflineEvents: only the
                                                        // value 1 sets the flag.
                                                        se.IsOdinarsOnly = ((long)((Dictionary<string, object>)match.Value)[RepliedEvent.IsOdinarsOnly] == 1);
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    // Reports the failure with the originating call's
                                                    // Url and continues with the next event of the same
                                                    // championship.
                                                    CallError.ProcessNotification(apiCallCompletedEventArgs.Url, ex.Message);
                                                }
                                            }

                                            // Sorts the events once the loop has tried all of
                                            // them, so dropped events are simply absent from the
                                            // ordering.
                                            championship.SortEvents();
                                        }
                                        catch (Exception ex)
                                        {
                                            CallError.ProcessNotification(apiCallCompletedEventArgs.Url, ex.Message);
                                        }
                                    }

                                    // Runs after every championship has been attempted, including
                                    // when some were dropped by their own guard.
                                    sport.SortChampionships();
                                }
                                catch (Exception ex)
                                {
                                    CallError.ProcessNotification(apiCallCompletedEventArgs.Url, ex.Message);
                                }
                            }


                            // Sort sports
                            sportsById = SportType.SortSports(sportsById);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure outside the per-entry guards, such as one raised by
                        // SortSports, is logged and the partial result is discarded, giving null
                        // just as a call error does.
                        Logging.Error(ex.Message);
                        sportsById = null;
                    }
                });
            }

            // Null on a call error or an unguarded failure, an empty dictionary when the reply has
            // no Sport attribute, otherwise the sorted sports.
            return sportsById;
        }

        /// <summary>
        /// Initiate getting all info about sports, championships and match lines
        /// </summary>
        /// <returns>
        /// Sorted list of sports together with the call error
        /// </returns>
        public async Task<GetSportsCompletedEventArgs> GetSportsAsync2(ApiCallCompletedEventArgs apiCallCompletedEventArgs)
        {
            // Awaits the parse first and then pairs its result with the original call error, so a
            // failed call yields null sports together with that error.
            GetSportsCompletedEventArgs getSportsCompletedEventArgs = new GetSportsCompletedEventArgs((await GetSportsAsync(apiCallCompletedEventArgs)), apiCallCompletedEventArgs.Error);

            return getSportsCompletedEventArgs;
        }

    }
}
