/*
 * Static business-layer wrapper that passes statistics requests to the same-named class in
 * Core.DAL with a cancellation token and the LangIso3 code, returning its result unchanged: event
 * statistics by link, page statistics by URL parameters, or a tournament grid by id. Each result
 * is the nested event-args type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.DL;
using System.Threading;

namespace Core.BL.Managers
{
    public static class StatisticsManager
    {
        /// <summary>
        /// Holds HTML, event name and tooltip alongside the call error kept by the base class; the
        /// error-only constructor leaves all three null.
        /// </summary>
        public class GetStatisticCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            private string _html;
            private string _event_name;
            private string _tooltip;

            public string Html
            {
                get { return _html; }
                set { _html = value; }
            }

            public string EventName
            {
                get { return _event_name; }
                set { _event_name = value; }
            }

            public string ToolTip
            {
                get { return _tooltip; }
                set { _tooltip = value; }
            }

            public GetStatisticCompletedEventArgs(CallError error) : base(error) { }
            /// <summary>
            /// Arguments go Html, EventName, ToolTip, then error.
            /// </summary>
            public GetStatisticCompletedEventArgs(string Html, string EventName, string ToolTip, CallError error)
                : base(error)
            {
                this.Html = Html;
                this.ToolTip = ToolTip;
                this.EventName = EventName;
            }
        }

        /// <summary>
        /// No try/catch: a cancellation or exception from the data layer reaches the caller through
        /// the await.
        /// </summary>
        public async static Task<GetStatisticCompletedEventArgs> GetEventStatisticTaskAsync(CancellationToken token, string StatLink, string LangIso3)
        {
            return await Core.DAL.StatisticsManager.GetEventStatisticAsync(token, StatLink, LangIso3);
        }

        /// <summary>
        /// Forwards urlParams as is.
        /// </summary>
        public async static Task<GetStatisticCompletedEventArgs> GetPageStatisticTaskAsync(CancellationToken token, Dictionary<string,string> urlParams, string LangIso3)
        {
            return await Core.DAL.StatisticsManager.GetStatisticsAsync(token, urlParams, LangIso3);
        }

        public async static Task<GetStatisticCompletedEventArgs> GetTournamentGridTaskAsync(CancellationToken token, string gridId, string LangIso3)
        {
            return await Core.DAL.StatisticsManager.GetTournamentGridAsync(token, gridId, LangIso3);
        }
    }
}
