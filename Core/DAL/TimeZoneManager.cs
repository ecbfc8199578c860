/*
 * Fetches the server's current time through one shared source instance and turns the raw reply
 * into event args holding an optional DateTime plus the call's error. The static constructor
 * creates that instance, so the static async method can use its source and parser with no setup.
 * The result's time is null whenever the call failed, the timestamp is absent or it cannot be
 * parsed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Core.BL.Managers;
using Core.Utils;
using Core.DL;

namespace Core.DAL
{
    public class TimeZoneManager
    {
        protected static TimeZoneManager _me;
        private TimeZoneSource source;
        
        static TimeZoneManager()
        {
            _me = new TimeZoneManager();
        }

        protected TimeZoneManager()
        {
            source = new TimeZoneSource();
        }

        public Core.BL.Managers.TimeZoneManager.GetCurrentServerTimeEventArgs ParseGetCurrentServerTime(ApiCallCompletedEventArgs args)
        {
            DateTime? serverTime = null;
            if(args.Error == null)
            {
                // The timestamp is optional, so when it is missing serverTime stays null and only
                // the error is handed on.
                if (BaseParser.HasOptionalAttribute(args.Reply, "current_unixtime", typeof (long), "current_unixtime"))
                {
                    try
                    {
                        // The reply value is parsed as seconds, converted by the Utils helper, and
                        // then moved three hours forward; a non-numeric value makes long.Parse
                        // throw, which the catch turns into a null time.
                        serverTime = Utils.Utils.ConvertFromUnixTimestamp(long.Parse(args.Reply["current_unixtime"].ToString()))
                            .AddHours(3);
                    }
                    catch (Exception e)
                    {
                        serverTime = null;
                    }
                }
            }
            return new Core.BL.Managers.TimeZoneManager.GetCurrentServerTimeEventArgs(serverTime, args.Error);
        }

        public static async Task<Core.BL.Managers.TimeZoneManager.GetCurrentServerTimeEventArgs> GetCurrentServerTimeTaskAsync(
            CancellationToken token, string LangIso3)
        {
            // The token goes to the source call, and only a completed reply reaches the parser.
            var res = await _me.source.GetCurrentServerTimeTask(token, LangIso3);
            return _me.ParseGetCurrentServerTime(res);
        }
    }
}
