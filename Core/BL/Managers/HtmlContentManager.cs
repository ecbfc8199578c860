/*
 * Fetches a content item's title and HTML body in the app's current language by passing through to
 * the data layer, which returns them in a result object that also carries the call's error.
 */
using Core.DL;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Core.BL.Managers
{
    public static class HtmlContentManager
    {
        public class GetHtmlContentCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            private string html;
            private string title;

            public string Html
            {
                get { return html; }
                set { html = value; }
            }

            public string Title
            {
                get { return title; }
                set { title = value; }
            }

            /// <summary>
            /// Html and Title stay null here, so callers must check the error before reading them.
            /// </summary>
            public GetHtmlContentCompletedEventArgs(CallError error) : base(error) { }

            public GetHtmlContentCompletedEventArgs(string Title, string Html, CallError error) : base(error)
            {
                this.Html = Html;
                this.Title = Title;
            }
        }

        public static async Task<GetHtmlContentCompletedEventArgs> GetHtmlContentTaskAsync(CancellationToken token, string contentId)
        {
            // CurrentLanguage is read at each call, so a language change only affects later
            // requests.
            return await Core.DAL.HtmlContentManager.GetHtmlContentAsync(token, contentId, LanguageMapper.CurrentLanguage);
        }
    }
}
