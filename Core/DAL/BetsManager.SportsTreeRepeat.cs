/*
 * Turns a parsed server reply, a tree of nested dictionaries, into a sports tree of SportType,
 * Championship and SportEvent objects, keyed by sport id. It also sets TimeShift from the server's
 * current date. The work runs on a background task, and each level is sorted once its children are
 * filled. A bad sport, championship or event is reported through CallError.ProcessNotification and
 * only that node is skipped. A failure outside those loops logs the message, drops the whole
 * result and stores a Parse error in the event args.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using Core.BL;
using Core.DL;
using fastJSON;
using GetSportsCompletedEventArgs = Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs;

namespace Core.DAL
{
    /// <summary>Менеджер ставок</summary>
    public partial class BetsManager
    {
        /// <summary>
        /// Awaits the parse on a worker task, then wraps the dictionary and aEventArgs.Error in the
        /// result. If the reply has no sports node, the result is an empty dictionary rather than
        /// null; it is null only when the outer catch runs.
        /// </summary>
        public async Task<GetSportsCompletedEventArgs> GetSports(ApiCallCompletedEventArgs aEventArgs)
        {
            // Assigned inside the lambda and read after the await. The lambda is synchronous, so
            // awaiting the task means the lambda has finished and the value is final.
            Dictionary<long, SportType> dictionarySportTypes = null;
            await Task.Factory.StartNew(() =>
            {
                // The dictionary is created before the try, so a reply without a sports node still
                // returns an empty, non-null dictionary.
                dictionarySportTypes = new Dictionary<long, SportType>();
                CultureInfo provider = CultureInfo.InvariantCulture;
                // Day-first format, used only for the required begin time of an event.
                string stringCulture = "dd/MM/yyyy HH:mm:ss";
                // Month-first format with a month that may have one digit, used for the server's
                // current date and the optional start time. Strings must match these patterns
                // exactly, because ParseExact with the invariant culture accepts no other layout.
                string stringInvariantCulture = "M/dd/yyyy HH:mm:ss";
                try
                {
                    // The whole tree is optional. If the node is missing or is not a dictionary,
                    // nothing below runs and the dictionary stays empty.
                    if (BaseParser.HasOptionalAttribute(aEventArgs.Reply, WarningParser.NODE_SPORTS, typeof(Dictionary<string, object>), aEventArgs.Url))
                    {
                        // When the current date is present, it is parsed outside any per-node try,
                        // so a format mismatch reaches the outer catch and discards the whole
                        // result.
                        if (BaseParser.HasOptionalAttribute(aEventArgs.Reply, NODE_CURRENT_DATE, typeof(string), aEventArgs.Url))
                        {
                            // TimeShift is the number of seconds the local clock runs ahead of the
                            // server clock. For example, local 12:00:10 against server 12:00:00
                            // gives 10; a local clock that is behind gives a negative value.
                            TimeShift = (DateTime.Now - DateTime.ParseExact(
                            Convert.ToString(aEventArgs.Reply[NODE_CURRENT_DATE]),
                            stringInvariantCulture,
                            provider)).TotalSeconds;
                        }
                        // The dictionary key of each sport is not used; the sport's id comes from
                        // the id attribute inside its value.
                        foreach (KeyValuePair<string, object> pairSports in (Dictionary<string, object>)aEventArgs.Reply[WarningParser.NODE_SPORTS])
                        {
                            // Any exception in this block skips the rest of this sport only and is
                            // reported with its message. The loop then continues with the next
                            // sport.
                            try
                            {
                                string path = WarningParser.NODE_SPORTS;
                                // Required values go through CheckAttribute, optional ones through
                                // HasOptionalAttribute. The casts that follow assume the value is
                                // a Dictionary<string, object> holding a boxed long or a string of
                                // the checked type.
                                BaseParser.CheckAttribute(pairSports.Value, WarningParser.NODE_ID, typeof(long), path);
                                long sportKey = (long)((Dictionary<string, object>)pairSports.Value)[WarningParser.NODE_ID];
                                // The path is a breadcrumb for error messages, such as the sports
                                // node name followed by "->7" for sport id 7.
                                path = string.Format("{0}->{1}", path, sportKey);
                                BaseParser.CheckAttribute(pairSports.Value, WarningParser.NODE_NAME, typeof(string), path);
                                SportType sport = new SportType(sportKey,
                                    Convert.ToString(((Dictionary<string, object>)pairSports.Value)[WarningParser.NODE_NAME]));
                                if (BaseParser.HasOptionalAttribute(pairSports.Value, WarningParser.NODE_ORDER, typeof(long), path))
                                {
                                    sport.Order = (long) ((Dictionary<string, object>) pairSports.Value)[WarningParser.NODE_ORDER];
                                }
                                // The sport is added before its championships are checked. If the
                                // championships node is missing, the sport stays in the result
                                // with no championships and is not sorted. A duplicate sport id
                                // makes Add throw, so only the first sport with that id is kept.
                                dictionarySportTypes.Add(sportKey, sport);
                                // Championships are required for each sport; a failure here is
                                // caught by the per-sport catch.
                                BaseParser.CheckAttribute(pairSports.Value, NODE_CHAMPIONSHIPS, typeof(Dictionary<string, object>), path);
                                foreach (KeyValuePair<string, object> pairChampionships in (Dictionary<string, object>)((Dictionary<string, object>)pairSports.Value)[NODE_CHAMPIONSHIPS])
                                {
                                    // A failure here drops only this championship and continues
                                    // with the next one.
                                    try
                                    {
                                        // At this level the breadcrumb uses the dictionary key,
                                        // not the parsed id.
                                        string path2 = string.Format("{0}->{1}", path, pairChampionships.Key);
                                        BaseParser.CheckAttribute(pairChampionships.Value, WarningParser.NODE_ID, typeof(long), path2);
                                        long championshipKey = (long)((Dictionary<string, object>)pairChampionships.Value)[WarningParser.NODE_ID];
                                        BaseParser.CheckAttribute(pairChampionships.Value, WarningParser.NODE_NAME, typeof(string), path2);
                                        Championship championship = new Championship(championshipKey,
                                                Convert.ToString(((Dictionary<string, object>)pairChampionships.Value)[WarningParser.NODE_NAME]),
                                                            sport);
                                        // The ordering rules are passed on as the raw list from
                                        // the reply.
                                        if (BaseParser.HasOptionalAttribute(pairChampionships.Value, WarningParser.NODE_ORDERING_RULE, typeof(List<object>), path2))
                                        {
                                            championship.SetOrderingRules(((Dictionary<string, object>)pairChampionships.Value)[WarningParser.NODE_ORDERING_RULE] as List<object>);
                                        }
                                        if (BaseParser.HasOptionalAttribute(pairChampionships.Value, WarningParser.NODE_POPULARITY, typeof(long), path2))
                                        {
                                            championship.Popularity = (long)((Dictionary<string, object>)pairChampionships.Value)[WarningParser.NODE_POPULARITY];
                                        }
                                        // Events are required. If this check fails, the
                                        // championship's events are neither parsed nor sorted.
                                        BaseParser.CheckAttribute(pairChampionships.Value, NODE_EVENTS, typeof(Dictionary<string, object>), path2);
                                        foreach (KeyValuePair<string, object> pairEvents in (Dictionary<string, object>)((Dictionary<string, object>)pairChampionships.Value)[NODE_EVENTS])
                                        {
                                            // A failure in any step leaves every later field of
                                            // this event unset and moves on to the next event.
                                            try
                                            {
                                                string path3 = string.Format("{0}->{1}", path2, pairEvents.Key);
                                                BaseParser.CheckAttribute(pairEvents.Value, NODE_ID, typeof(long), path3);
                                                long eventKey = (long)((Dictionary<string, object>)pairEvents.Value)[NODE_ID];
                                                // The name is optional and defaults to an empty
                                                // string. The alternative name becomes null when it
                                                // is absent.
                                                string eventName = "";
                                                if (BaseParser.HasOptionalAttribute(pairEvents.Value, NODE_NAME, typeof(string), path3))
                                                {
                                                    eventName = Convert.ToString(((Dictionary<string, object>)pairEvents.Value)[NODE_NAME]);
                                                }
                                                SportEvent sportEvent;
                                                if (BaseParser.HasOptionalAttribute(pairEvents.Value, NODE_ALT_NAME, typeof(string), path3))
                                                {
                                                    sportEvent = new SportEvent(eventKey, eventName,
                                                                Convert.ToString(((Dictionary<string, object>)pairEvents.Value)[NODE_ALT_NAME]),
                                                                championship);
                                                } else
                                                {
                                                    sportEvent = new SportEvent(eventKey, eventName, null, championship);
                                                }
                                                if (BaseParser.HasOptionalAttribute(pairEvents.Value, NODE_GAME_ID, typeof(string), path3))
                                                {
                                                    sportEvent.StatLink = Convert.ToString(((Dictionary<string, object>)pairEvents.Value)[NODE_GAME_ID]);
                                                }
                                                if (BaseParser.HasOptionalAttribute(pairEvents.Value, NODE_ONLINE, typeof(long), path3))
                                                {
                                                    // Any non-zero value counts as online. For example,
                                                    // 2 gives true here, while the odinars-only flag
                                                    // below needs exactly 1.
                                                    sportEvent.IsOnline = (long)((Dictionary<string, object>)pairEvents.Value)[NODE_ONLINE] != 0;
                                                }
                                                if (BaseParser.HasOptionalAttribute(pairEvents.Value, NODE_CURRENT_GIVES_STATUS, typeof(long), path3))
                                                {
                                                    // The long is cast to the enum.
                                                    // Values outside the enum's defined members are kept
                                                    // as they are, without an error.
                                                    sportEvent.CurrentGivesStatus = (SportEvent.CurrentGivesStatusEnum)(long)((Dictionary<string, object>)pairEvents.Value)[NODE_CURRENT_GIVES_STATUS];
                                                }
                                                if (BaseParser.HasOptionalAttribute(pairEvents.Value, NODE_CURRENT_MINUTE, typeof(long), path3))
                                                {
                                                    sportEvent.CurrentMinute = (long)((Dictionary<string, object>)pairEvents.Value)[NODE_CURRENT_MINUTE];
                                                }
                                                if (BaseParser.HasOptionalAttribute(pairEvents.Value, NODE_ADDITIONAL_TIME, typeof(long), path3))
                                                {
                                                    sportEvent.AdditionalTime = (long)((Dictionary<string, object>)pairEvents.Value)[NODE_ADDITIONAL_TIME];
                                                }
                                                if (BaseParser.HasOptionalAttribute(pairEvents.Value, NODE_TIME_TYPE, typeof(long), path3))
                                                {
                                                    // As with the gives status, the long is cast to the
                                                    // enum without a range check.
                                                    sportEvent.TimeType = (SportEvent.TimeTypesEnum)(long)((Dictionary<string, object>)pairEvents.Value)[NODE_TIME_TYPE];
                                                }
                                                if (BaseParser.HasOptionalAttribute(pairEvents.Value, NODE_START_TIME, typeof(string), path3))
                                                {
                                                    // The start time uses the month-first format, unlike
                                                    // the begin time below. A mismatch throws and is
                                                    // caught by the per-event catch.
                                                    sportEvent.StartTimeStamp = DateTime.ParseExact(Convert.ToString(((Dictionary<string, object>)pairEvents.Value)[NODE_START_TIME]),
                                                                                                    stringInvariantCulture,
                                                                                                    provider);
                                                }
                                                if (BaseParser.HasOptionalAttribute(pairEvents.Value, NODE_NUMBER_OF_EXTRAS, typeof(long), path3))
                                                {
                                                    long extrasCount = (long)((Dictionary<string, object>)pairEvents.Value)[NODE_NUMBER_OF_EXTRAS];
                                                    sportEvent.ExtrasCount = extrasCount;
                                                }
                                                // Score, additional score, intermediate scores and
                                                // comment keep their current value when the reply
                                                // sends an empty string.
                                                if (BaseParser.HasOptionalAttribute(pairEvents.Value, NODE_SCORE, typeof(string), path3))
                                                {
                                                    string score = Convert.ToString(((Dictionary<string, object>)pairEvents.Value)[NODE_SCORE]);
                                                    if (!string.IsNullOrEmpty(score))
                                                    {
                                                        sportEvent.Score = score;
                                                    }
                                                }
                                                if (BaseParser.HasOptionalAttribute(pairEvents.Value, NODE_ADDITIONAL_SCORE, typeof(string), path3))
                                                {
                                                    string additionalScore = Convert.ToString(((Dictionary<string, object>)pairEvents.Value)[NODE_ADDITIONAL_SCORE]);
                                                    if (!string.IsNullOrEmpty(additionalScore))
                                                    {
                                                        sportEvent.AdditionalScore = additionalScore;
                                                    }
                                                }
                                                if (BaseParser.HasOptionalAttribute(pairEvents.Value, NODE_INTERMEDIATE_SCORES, typeof(string), path3))
                                                {
                                                    string intermediateScores = Convert.ToString(((Dictionary<string, object>)pairEvents.Value)[NODE_INTERMEDIATE_SCORES]);
                                                    if (!string.IsNullOrEmpty(intermediateScores))
                                                    {
                                                        sportEvent.IntermediateScores = intermediateScores;
                                                    }
                                                }
                                                if (BaseParser.HasOptionalAttribute(pairEvents.Value, WarningParser.NODE_ORDER, typeof(long), path3))
                                                {
                                                    sportEvent.Order = (long)((Dictionary<string, object>)pairEvents.Value)[WarningParser.NODE_ORDER];
                                                }
                                                if (BaseParser.HasOptionalAttribute(pairEvents.Value, NODE_COMMENT, typeof(string), path3))
                                                {
                                                    string comment = Convert.ToString(((Dictionary<string, object>)pairEvents.Value)[NODE_COMMENT]);
                                                    if (!string.IsNullOrEmpty(comment))
                                                    {
                                                        sportEvent.Comment = comment;
                                                    }
                                                }
                                                if (BaseParser.HasOptionalAttribute(pairEvents.Value, NODE_TV, typeof(string), path3))
                                                {
                                                    string tv = Convert.ToString(((Dictionary<string, object>)pairEvents.Value)[NODE_TV]);
                                                    // Unlike the other text fields, whitespace-only
                                                    // values are also ignored here, so a value of "  "
                                                    // leaves TvChannel unchanged.
                                                    if (!string.IsNullOrWhiteSpace(tv))
                                                    {
                                                        sportEvent.TvChannel = tv;
                                                    }
                                                }
                                                if (BaseParser.HasOptionalAttribute(pairEvents.Value, NODE_BEGIN_TIME_UNIX, typeof(long), path3))
                                                {
                                                    sportEvent.BeginTimeUnixtimestamp = (long)((Dictionary<string, object>)pairEvents.Value)[NODE_BEGIN_TIME_UNIX];
                                                }
                                                // The begin time is required and uses the day-first
                                                // format.
                                                BaseParser.CheckAttribute(pairEvents.Value, NODE_BEGIN_TIME, typeof(string), path3);
                                                try
                                                {
                                                    sportEvent.BeginTime = DateTime.ParseExact(
                                                            Convert.ToString(((Dictionary<string, object>)pairEvents.Value)[NODE_BEGIN_TIME]),
                                                            stringCulture,
                                                            provider);
                                                }
                                                catch (Exception e)
                                                {
                                                    // The parse error is rethrown with the event's path
                                                    // in front, so the notification shows which event
                                                    // failed. The path is followed by "->" and the
                                                    // original message.
                                                    throw new Exception(string.Format("{0}->{1}",
                                                                                      path3,
                                                                                      e.Message));
                                                }
                                                if (BaseParser.HasOptionalAttribute(pairEvents.Value, NODE_NUM_SORT, typeof(long), path3))
                                                {
                                                    sportEvent.NumSort = (long)((Dictionary<string, object>)pairEvents.Value)[NODE_NUM_SORT];
                                                }
                                                // The betting status is required. Its unboxing and
                                                // cast sit inside their own try so that a failure is
                                                // reported with the event path and the node name.
                                                BaseParser.CheckAttribute(pairEvents.Value, NODE_BETTING_STATUS, typeof(long), path3);
                                                try
                                                {
                                                    sportEvent.BettingStatus = (SportEvent.EventBettingStatus)(long)((Dictionary<string, object>)pairEvents.Value)[NODE_BETTING_STATUS];
                                                }
                                                catch (Exception)
                                                {
                                                    throw new Exception(string.Format("{0}->Неизвестный тип " + NODE_BETTING_STATUS,
                                                                                      path3));
                                                }
                                                if (BaseParser.HasOptionalAttribute(pairEvents.Value, NODE_IS_ODINARS_ONLY, typeof(long), path3))
                                                {
                                                    // Only exactly 1 sets IsOdinarsOnly; 0, 2 or any
                                                    // other value gives false.
                                                    sportEvent.IsOdinarsOnly = (long)((Dictionary<string, object>)pairEvents.Value)[NODE_IS_ODINARS_ONLY] == 1;
                                                }
                                            }
                                            catch (Exception exp)
                                            {
                                                // Per-event failures are only reported. They do not
                                                // set aEventArgs.Error, so the result can look
                                                // successful while events are missing.
                                                CallError.ProcessNotification(aEventArgs.Url, exp.Message);
                                            }
                                        }
                                        // Events are sorted only after every event of the
                                        // championship has been processed, including those that
                                        // failed.
                                        championship.SortEvents();
                                    }
                                    catch (Exception exp)
                                    {
                                        CallError.ProcessNotification(aEventArgs.Url, exp.Message);
                                    }
                                }
                                // This runs only when the championships loop completes. If the
                                // championships node check threw, the sport remains in the result
                                // unsorted.
                                sport.SortChampionships();
                            }
                            catch (Exception exp)
                            {
                                CallError.ProcessNotification(aEventArgs.Url, exp.Message);
                            }
                        }
                        // SortSports returns a dictionary that replaces the one filled above, so
                        // only its contents reach the result.
                        dictionarySportTypes = SportType.SortSports(dictionarySportTypes);
                    }
                }
                catch (Exception exp)
                {
                    // This is reached for failures outside the per-sport try, such as the current
                    // date parse, the cast of the sports node, or SortSports.
                    Logging.Error(exp.Message);
                    // Everything parsed so far is discarded, so callers get a null dictionary
                    // together with the error.
                    dictionarySportTypes = null;
                    // This replaces any error already held by aEventArgs with a Parse error that
                    // carries the URL and message.
                    aEventArgs.Error = new CallError(CallError.ErrorTypes.Parse,
                                                    (sbyte)CallError.Parts.Parse,
                                                    aEventArgs.Url,
                                                    exp.Message);
                }
            });
            // The error returned is whatever aEventArgs.Error holds after the parse. That is
            // either the value it came in with or the Parse error set above.
            return new GetSportsCompletedEventArgs(dictionarySportTypes, aEventArgs.Error);
        }
    }
}
