/*
 * Fetches three kinds of statistics page through one shared StatisticsSource and turns each reply
 * into a GetStatisticCompletedEventArgs. Each static async entry point sends the revision held in
 * its own RequestState, then passes the reply and that same state to ParseStatisticReply. Parsing
 * updates the state's title, subtitle and revision from optional reply attributes, so values from
 * an earlier reply carry over when a later reply leaves them out. The reply's required HTML
 * attribute then gets a header built from the stored title and subtitle inserted into it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Core.DL;
using GetStatisticCompletedEventArgs = Core.BL.Managers.StatisticsManager.GetStatisticCompletedEventArgs;

namespace Core.DAL
{
    public class StatisticsManager
    {
        #region Fields & Properties

        /// <summary>
        /// Singleton created by the static constructor; the entry points reach the shared source
        /// through it.
        /// </summary>
        protected static StatisticsManager _me;
        private StatisticsSource _source;
        /// <summary>
        /// One state per request kind, held for the whole process, so each kind remembers its own
        /// last revision and header text across calls.
        /// </summary>
        private static RequestState _eventStatisticState;
        private static RequestState _statisticsState;
        private static RequestState _tournamentGridState;

        #endregion

        #region Classes

        /// <summary>
        /// Values kept from the last parsed reply of one request kind; Revision is sent back with
        /// the next request of that kind.
        /// </summary>
        private class RequestState
        {
            private long _revision;

            private string _title;

            private string _subtitle;

            public long Revision
            {
                get { return this._revision; }
                set { this._revision = value; }
            }

            public string Title
            {
                get { return this._title; }
                set { this._title = value; }
            }

            public string Subtitle
            {
                get { return this._subtitle; }
                set { this._subtitle = value; }
            }
        }

        #endregion

        #region Constructors

        protected StatisticsManager()
        {
            _source = new StatisticsSource();
        }

        /// <summary>
        /// Runs before any static member is used, so all three states and the singleton exist
        /// before the first request.
        /// </summary>
        static StatisticsManager()
        {
            _eventStatisticState = new RequestState();
            _me = new StatisticsManager();
            _statisticsState = new RequestState();
            _tournamentGridState = new RequestState();
        }

        #endregion

        /// <summary>
        /// Inserts the header just before the first occurrence of a fixed marker in the page; when
        /// the marker is absent it returns null, so the result's Html is null rather than the
        /// unchanged page.
        /// </summary>
        private string InsertHeader(string html, string title, string subtitle)
        {
            int index = html.IndexOf(i.a(32663));
            if (index <= -1)
            {
                return null;
            }
            else
            {
                return html.Insert(index, i.a(32655) + title + i.a(25994) + subtitle + i.a(25954));
            }
        }

        internal static async Task<GetStatisticCompletedEventArgs> GetEventStatisticAsync(CancellationToken cancellation, string accessToken, string tournamentID)
        {
            StatisticsManager manager = _me;
            // For example, once a reply has set a revision of 5, the next event statistic request
            // sends 5 instead of the initial 0.
            ApiCallCompletedEventArgs reply = await _me._source.GetEventStatistic(cancellation, accessToken, _eventStatisticState.Revision, tournamentID);
            return manager.ParseStatisticReply(reply, _eventStatisticState);
        }

        internal static async Task<GetStatisticCompletedEventArgs> GetStatisticsAsync(CancellationToken cancellation, Dictionary<string, string> statIDs, string accessToken)
        {
            StatisticsManager manager = _me;
            ApiCallCompletedEventArgs reply = await _me._source.GetEventStatisticsPage(cancellation, statIDs, _statisticsState.Revision, accessToken);
            return manager.ParseStatisticReply(reply, _statisticsState);
        }

        internal static async Task<GetStatisticCompletedEventArgs> GetTournamentGridAsync(CancellationToken cancellation, string accessToken, string tournamentID)
        {
            StatisticsManager manager = _me;
            ApiCallCompletedEventArgs reply = await _me._source.GetTournamentGrid(cancellation, accessToken, _tournamentGridState.Revision, tournamentID);
            return manager.ParseStatisticReply(reply, _tournamentGridState);
        }

        /// <summary>
        /// A null reply gives null; a reply with an error gives args that carry that error and
        /// leaves the state unchanged.
        /// </summary>
        private GetStatisticCompletedEventArgs ParseStatisticReply(ApiCallCompletedEventArgs a, RequestState g)
        {
            if (a == null)
            {
                return null;
            }
            GetStatisticCompletedEventArgs getStatisticCompletedEventArg = new GetStatisticCompletedEventArgs(a.Error);
            if (a.Error == null)
            {
                try
                {
                    string obj = i.a(17251);
                    string str = obj;
                    // Each optional value is written only when present, so a reply without a title
                    // keeps the title from an earlier reply.
                    if (BaseParser.HasOptionalAttribute(a.Reply, i.a(32622), typeof(string), str))
                    {
                        g.Title = Convert.ToString(a.Reply[i.a(32622)]);
                    }
                    if (BaseParser.HasOptionalAttribute(a.Reply, i.a(25940), typeof(string), str))
                    {
                        g.Subtitle = Convert.ToString(a.Reply[i.a(25940)]);
                    }
                    if (BaseParser.HasOptionalAttribute(a.Reply, i.a(32212), typeof(string), str))
                    {
                        getStatisticCompletedEventArg.EventName = Convert.ToString(a.Reply[i.a(32212)]);
                    }
                    if (BaseParser.HasOptionalAttribute(a.Reply, i.a(29093), typeof(string), str))
                    {
                        getStatisticCompletedEventArg.ToolTip = Convert.ToString(a.Reply[i.a(29093)]);
                    }
                    if (BaseParser.HasOptionalAttribute(a.Reply, i.a(19694), typeof(long), str))
                    {
                        g.Revision = (long)a.Reply[i.a(19694)];
                    }
                    // The HTML attribute is required; if this check throws, the catch below
                    // handles it like any other parse failure.
                    BaseParser.CheckAttribute(a.Reply, i.a(25937), typeof(string), str);
                    getStatisticCompletedEventArg.Html = this.InsertHeader(Convert.ToString(a.Reply[i.a(25937)]), g.Title, g.Subtitle);
                }
                catch (Exception exception)
                {
                    // State fields set before the failure stay updated; the reply's error is
                    // replaced by a parse error, and null is returned, the same result as a null
                    // reply.
                    Logging.Error(exception.Message);
                    a.Error = new CallError(CallError.ErrorTypes.Parse, 2L, a.Url, exception.Message, null, null);
                    getStatisticCompletedEventArg = null;
                }
            }
            return getStatisticCompletedEventArg;
        }
    }
}
