/*
 * Fetches segments through a SegmentsSource and turns the raw reply into
 * SyncronizeSegmentsCompletedEventArgs. One static instance, built once with its source, serves
 * every call to the static async entry point, which awaits the source and then converts its
 * result. Conversion parses each item of the reply's segments list and an optional description,
 * and turns any failure into a parse error rather than an exception.
 */
using Core.BL;
using Core.DL;
using System.Threading;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using Core.BL.Managers;
using SyncronizeSegmentsCompletedEventArgs = Core.BL.Managers.SegmentsManager.SyncronizeSegmentsCompletedEventArgs;

namespace Core.DAL
{
    public class SegmentsManager
    {
        private SegmentsSource _s;
        protected static SegmentsManager _me = new SegmentsManager();

        protected SegmentsManager()
        {
            _s = new SegmentsSource();
        }

        public static async Task<SyncronizeSegmentsCompletedEventArgs> SyncronizeSegmentsTaskAsync(CancellationToken token, string LangIso3)
        {
            var res = await _me._s.SyncronizeSegmentsTaskAsync(token, LangIso3);

            return _me.ConvertRes(res);
        }

        private SyncronizeSegmentsCompletedEventArgs ConvertRes(ApiCallCompletedEventArgs res)
        {
            int i ;

            // Args start out carrying the source's error, with segments and description left null
            // unless the reply parses.
            SyncronizeSegmentsCompletedEventArgs api_event_args = new SyncronizeSegmentsCompletedEventArgs(null, null, res.Error);

            try 
            {
                if (res.Error == null)
                {
                    List<Segment> segments = new List<Segment>(); ; 

                    BaseParser.CheckAttribute(res.Reply, CommonKeys.SEGMENTS, typeof(List<object>), "SyncronizeSegmentsTaskAsync -> was excepting List");

                    i = 0;
                    foreach (object item in res.Reply[CommonKeys.SEGMENTS] as List<object>)
                    {
                        // The message is built before parsing, so a failure names the zero-based
                        // index; for example, a bad third item reports #2.
                        string explain_text = string.Format("DupleManager.SyncronizeSegmentsTaskAsync -> error parsing item #{0}", i);

                        try
                        {
                            segments.Add(Segment.FromJSON(item));
                        }
                        catch (Exception err)
                        {
                            // Rethrowing reaches the outer catch, so one bad item discards the
                            // whole list rather than being skipped.
                            throw new Exception(explain_text + ". Details: " + err.Message);
                        }

                        i++;
                    }

                    api_event_args.Segments = segments;

                    // Description is copied only when present as a string, and its absence is not
                    // an error.
                    if (BaseParser.HasOptionalAttribute(res.Reply, CommonKeys.DESCRIPTION, typeof(string), "SyncronizeSegmentsTaskAsync -> was excepting List"))
                        api_event_args.Description = Convert.ToString(res.Reply[CommonKeys.DESCRIPTION]);
                }
            }
            catch (Exception err)
            {
                Logging.Error(err.Message);

                // A parse failure is logged and recorded on the call result and on the returned
                // args as a Parse error with code 2.
                api_event_args.Error = res.Error = new CallError(CallError.ErrorTypes.Parse, 2, res.Url, err.Message, null, null);
            }

            // Returned whether or not parsing succeeded, so callers must check Error.
            return api_event_args;
        }
    }
}
