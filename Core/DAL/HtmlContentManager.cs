/*
 * Requests content for a path and user agent through a content source and turns the reply into a
 * result carrying the HTML, an optional title and any error. The static constructor builds a
 * single instance that holds the source. The static async entry awaits the source, then parses the
 * reply on that instance. When the reply carries a user agent, a script defining it is placed
 * before the head tag.
 */
using Core.BL;
using Core.DL;
using System;
using System.Threading;
using System.Threading.Tasks;
using GetHtmlContentCompletedEventArgs = Core.BL.Managers.HtmlContentManager.GetHtmlContentCompletedEventArgs;

namespace Core.DAL
{
    public class HtmlContentManager
    {
        protected static HtmlContentManager _me;
        private HtmlContentSource _contentSource;

        static HtmlContentManager()
        {
            _me = new HtmlContentManager();
        }

        protected HtmlContentManager()
        {
            _contentSource = new HtmlContentSource();
        }

        private string InsertUserAgent(string html, string userAgent)
        {
            // Only the first exact lowercase "<head>" matches, and the script goes at its index,
            // just before the tag. For example, "<html><head>" gets the script at index 6. Without
            // the tag, or with a blank user agent, the HTML is returned unchanged.
            int headIndex = html.IndexOf("<head>");
            if (headIndex > -1)
            {
                if (!string.IsNullOrWhiteSpace(userAgent))
                    return html.Insert(headIndex, "<script>var applicationUserAgent='" + userAgent + "';</script>");
            }
            return html;
        }

        internal static async Task<GetHtmlContentCompletedEventArgs> GetHtmlContentAsync(CancellationToken cancellationToken, string path, string userAgent)
        {
            var result = await _me._contentSource.GetContent(cancellationToken, path, userAgent);

            return _me.OnGetHtmlContentCompleted(result);
        }

        private GetHtmlContentCompletedEventArgs OnGetHtmlContentCompleted(ApiCallCompletedEventArgs args)
        {
            // A failed call keeps its error, and Html and Title are left unset.
            var eventArgs = new GetHtmlContentCompletedEventArgs(args.Error);

            if (args.Error == null)
            {
                try
                {
                    string optionalAttributeType = GlobalDictionary.LineType;
                    string userAgent = "";
                    // user agent and title are optional. Without a user agent, userAgent stays
                    // empty, so no script is inserted.
                    if (BaseParser.HasOptionalAttribute(args.Reply, WebSocketResponseFields.useragent, typeof(string), optionalAttributeType))
                        userAgent = Convert.ToString(args.Reply[WebSocketResponseFields.useragent]);

                    if (BaseParser.HasOptionalAttribute(args.Reply, WebSocketResponseFields.title, typeof(string), optionalAttributeType))
                        eventArgs.Title = Convert.ToString(args.Reply[WebSocketResponseFields.title]);

                    BaseParser.CheckAttribute(args.Reply, WebSocketResponseFields.html, typeof(string), optionalAttributeType);
                    eventArgs.Html = InsertUserAgent(Convert.ToString(args.Reply[WebSocketResponseFields.html]), userAgent);
                }
                catch (Exception Message)
                {
                    Logging.Error(Message.Message);
                    // Any exception in this block leaves Html empty and replaces the error with a
                    // Parse error.
                    eventArgs.Html = "";
                    eventArgs.Error = new CallError(CallError.ErrorTypes.Parse, 2, args.Url, Message.Message);
                }
            }
            return eventArgs;
        }
    }
}
