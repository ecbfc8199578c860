/*
 * Turns a completed API call into sport payload event arguments, in two overloads: one for the
 * whole reply and one that passes a set of sport ids to ParseSports. Each overload runs its work
 * in a thread-pool task and awaits both the outer and the inner task, so parsing finishes before
 * the result is built. ParseSports yields the sport dictionary. The reply's optional
 * unknown-sports list and unknown-event count are then read directly from e.Reply. Errors travel
 * in e.Error, which both methods may overwrite, and the event arguments carry whatever error
 * stands at the end.
 */
using Core.BL;
using Core.BL.Managers;
using Core.BL.Payloads;
using Core.BL.Payloads._Requests;
using Core.DL;
using System;
using System.Threading.Tasks;
using Core.BL.Payloads._Responses;
using Core.BL.Payloads._Requests.WebSocket;
using Core.BL.Payloads._Synchronous;
using Core.BL.Payloads._Responses.WebSocket;
using Core.BL.Payloads._Responses.Common;
using System.Collections.Generic;

namespace Core.DAL
{
    public partial class BetsManager
    {
        /// <summary>
        /// When e already carries an error on entry, the result has null sports, a null unknown
        /// list and a zero count.
        /// </summary>
        public async Task<SportTypePayloadCompletedEventArgs> GetSports(ApiCallCompletedEventArgs e, bool isSnapshot)
        {
            Dictionary<long, SportType> rs = null;
            List<long> unkSpt = null;
            long unkSptEvents = 0;
            // StartNew with an async lambda returns Task<Task>, so the double await waits for the
            // lambda to finish, not just to start.
            await await Task.Factory.StartNew(async () =>
            {
                if (e.Error == null)
                {
                    rs = new Dictionary<long, SportType>();
                    var g = await ParseSports(e, isSnapshot);
                    if (g.Error != null)
                    {
                        // A parse error is copied onto e, but g.Reply is still kept below, so the
                        // result can hold both sports and an error.
                        e.Error = g.Error;
                    }
                    rs = g.Reply;

                    #region unknown sports
                    try
                    {
                        // If the tag is absent, unkSpt stays null rather than becoming an empty
                        // list.
                        if (BaseParser.HasOptionalAttribute(e.Reply, BelteTra.Parser.Tags.UNKOWN_SPORTS, typeof(List<object>), "GetSports"))
                        {
                            unkSpt = new List<long>();
                            foreach (var o in ((List<object>)e.Reply[BelteTra.Parser.Tags.UNKOWN_SPORTS]))
                            {
                                try
                                {
                                    // Unboxing succeeds only for a boxed long; a boxed int, for
                                    // example, throws, and only that item is skipped.
                                    unkSpt.Add((long)o);
                                }
                                catch (Exception exc)
                                {
                                    // A bad item is reported, and the loop goes on with the next
                                    // one.
                                    CallError.ProcessNotification(e.Url, exc.Message);
                                }
                            }
                        }

                        if (BaseParser.HasOptionalAttribute(e.Reply, BelteTra.Parser.Tags.Sport.UNKOWN_SPORT_EVENTS, typeof(long), "GetSports"))
                        {
                            // The count stays 0 when the tag is missing; a value not boxed as long
                            // throws and is caught below as an invalid payload.
                            unkSptEvents = (long)e.Reply[BelteTra.Parser.Tags.Sport.UNKOWN_SPORT_EVENTS];
                        }
                    }
                    catch (Exception exc)
                    {
                        Logging.Error(exc.Message);
                        // Any failure here replaces e.Error, even one set by ParseSports, and
                        // discards the parsed sports.
                        e.Error = new CallError(CallError.ErrorTypes.Parse, (long)CallError.ParseErrorReasons.INVALID_PAYLOAD, e.Url, exc.Message);
                        rs = null;
                    }
                    #endregion
                }
            });

            var pl = new SportTypePayloadCompletedEventArgs(rs, unkSpt, unkSptEvents, e.Error).SetIsSnapshot(isSnapshot);
            return pl;
        }

        /// <summary>
        /// Follows the same flow as the overload above, except that the sport ids go to ParseSports
        /// and a bad unknown-sport item is only logged.
        /// </summary>
        public async Task<BasePayloadCompletedEventArgs<SportType>> GetSports(ApiCallCompletedEventArgs e, long[] sportIds, bool isSnapshot)
        {
            Dictionary<long, SportType> rs = null;
            List<long> unkSpt = null;
            long unkSptEvents = 0;

            await await Task.Factory.StartNew(async () =>
            {
                if (e.Error == null)
                {
                    rs = new Dictionary<long, SportType>();
                    var g = await ParseSports(e, sportIds);
                    if (g.Error != null)
                    {
                        e.Error = g.Error;
                    }
                    rs = g.Reply;

                    #region unknown sports
                    try
                    {
                        if (BaseParser.HasOptionalAttribute(e.Reply, BelteTra.Parser.Tags.UNKOWN_SPORTS, typeof(List<object>), "GetSports"))
                        {
                            unkSpt = new List<long>();
                            foreach (var o in ((List<object>)e.Reply[BelteTra.Parser.Tags.UNKOWN_SPORTS]))
                            {
                                try
                                {
                                    unkSpt.Add((long)o);
                                }
                                catch (Exception exc)
                                {
                                    Logging.Error(exc.Message);
                                }
                            }
                        }

                        if (BaseParser.HasOptionalAttribute(e.Reply, BelteTra.Parser.Tags.Sport.UNKOWN_SPORT_EVENTS, typeof(long), "GetSports"))
                        {
                            unkSptEvents = (long)e.Reply[BelteTra.Parser.Tags.Sport.UNKOWN_SPORT_EVENTS];
                        }
                    }
                    catch (Exception exc)
                    {
                        Logging.Error(exc.Message);
                        e.Error = new CallError(CallError.ErrorTypes.Parse, (long)CallError.ParseErrorReasons.INVALID_PAYLOAD, e.Url, exc.Message);
                        rs = null;
                    }
                    #endregion
                }
            });

            // Built from e.Error after the task completes, so it reflects any error set inside the
            // lambda.
            var pl = new BasePayloadCompletedEventArgs<SportType>(rs, unkSpt, unkSptEvents, e.Error).SetIsSnapshot(isSnapshot);
            return pl;
        }
    }
}
