/*
 * Converts an API reply into a dictionary of TotoItem objects keyed by game-list id, doing the
 * parsing on a background task and wrapping the result, a count read from the reply's TotoStatus
 * field and any error into GetTotoListCompletedEventArgs. Each list element is parsed on its own:
 * a bad element is reported through CallError.ProcessNotification and skipped. A failure outside
 * the per-element handler logs the message, discards all items and replaces args.Error with a
 * parse error.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Core.BL;
using Core.DL;
 
 
namespace Core.DAL
{
    public partial class BetsManager
    {
        protected static async Task<Core.BL.Managers.BetsManager.GetTotoListCompletedEventArgs> BuildTaskAsync(ApiCallCompletedEventArgs args)
        {
            Dictionary<long, TotoItem> totoItems = null;
            long stuffToDoCount = 0;
 
            // The work runs on a separate task and is awaited, so totoItems and stuffToDoCount are
            // final before the result object is built.
            await Task.Factory.StartNew(delegate
            {
                // A reply that already carries an error is not parsed, so null items and a count
                // of zero are returned with that error.
                if (args.Error != null)
                {
                    return;
                }
 
                CultureInfo culteure = CultureInfo.InvariantCulture;
                // Start times must match this layout exactly under the invariant culture; any
                // other layout makes ParseExact throw, which drops only that element.
                string dateFormat = "yyyy-MM-ddTHH:mm:ssZ";
 
                totoItems = new Dictionary<long, TotoItem>();
 
                try
                {
                    if (BaseParser.HasOptionalAttribute(args.Reply, "GameListInfoResponse", typeof(List<object>), "ManagerCode"))
                    {
                        foreach (object element in args.Reply["GameListInfoResponse"] as List<object>)
                        {
                            try
                            {
                                BaseParser.CheckAttribute(element, "IdGameList", typeof(long), "ManagerCode");
                                TotoItem item = new TotoItem((long) (element as Dictionary<string, object>)["IdGameList"]);
 
                                BaseParser.CheckAttribute(args.Reply, "TotoStatus", typeof(long), "ManagerCode");
                                // The count comes from the reply root, not the element, so it is
                                // rewritten on every element with the same value; if no element
                                // gets this far it stays 0.
                                stuffToDoCount = (long) args.Reply["TotoStatus"];
 
                                string itemContext = string.Format("{0}", item.Id);
 
                                BaseParser.CheckAttribute(element, "GameListStartTime", typeof(string), itemContext);
                                item.Date = DateTime.ParseExact(
                                    Convert.ToString((element as Dictionary<string, object>)["GameListStartTime"]),
                                    dateFormat, culteure);
 
                                BaseParser.CheckAttribute(element, "GameListCaption", typeof(string), itemContext);
                                string name = Convert.ToString((element as Dictionary<string, object>)["GameListCaption"]);
                                // Everything after the first space becomes the name, so "12
                                // Premier League" gives "Premier League"; a name with no space, a
                                // leading space or nothing after the space (such as "Cup ") is
                                // kept whole.
                                int sportIdSplit = name.IndexOf(' ');
 
                                item.Name = sportIdSplit > 0 && name.Count() > (sportIdSplit + 1)
                                    ? name.Substring(sportIdSplit + 1)
                                    : name;
 
                                BaseParser.CheckAttribute(element, "TotalAmount", typeof(double), itemContext);
                                item.Pool = Convert.ToDecimal((element as Dictionary<string, object>)["TotalAmount"]);
                                BaseParser.CheckAttribute(element, "GUIOrder", typeof(double), itemContext);
                                item.Jackpot = Convert.ToDecimal((element as Dictionary<string, object>)["GUIOrder"]);
                                BaseParser.CheckAttribute(element, "BetsCount", typeof(long), itemContext);
                                item.BetsCount = (long) (element as Dictionary<string, object>)["BetsCount"];
                                BaseParser.CheckAttribute(element, "VariantsCount", typeof(long), itemContext);
                                item.VariantsCount = (long) (element as Dictionary<string, object>)["VariantsCount"];
                                BaseParser.CheckAttribute(element, "GameListStatus", typeof(long), itemContext);
                                // The value arrives as a boxed long and must be unboxed as long.
                                // Casting the object straight to int would throw.
                                item.Status =
                                    (TotoItem.TotoStatus) (long) (element as Dictionary<string, object>)[
                                        "GameListStatus"];
                                BaseParser.CheckAttribute(element, "GameListType", typeof(long), itemContext);
                                // The boxed value is unboxed as long first and only then narrowed
                                // to int for the enum.
                                item.Type =
                                    (TotoItem.TotoType) (int) (long) (element as Dictionary<string, object>)[
                                        "GameListType"];
                                BaseParser.CheckAttribute(element, "JackpotType", typeof(long), itemContext);
                                item.JackpotType =
                                    (TotoItem.JackpotTypeEnum) (int) (long) (element as Dictionary<string, object>)[
                                        "JackpotType"];
 
 
                                // TypeId is read from the same GameListType field; Football is
                                // used only when the optional check reports the field absent.
                                if (BaseParser.HasOptionalAttribute(element, "GameListType", typeof(long), itemContext))
                                {
                                    item.TypeId =
                                        (TotoItem.TotoTypeId)
                                            (int) (long) (element as Dictionary<string, object>)["GameListType"];
                                }
                                else
                                {
                                    item.TypeId = TotoItem.TotoTypeId.Football;
                                }
 
 
                                // Add throws on a repeated id, so the inner catch reports the
                                // duplicate and the first item with that id is kept.
                                totoItems.Add(item.Id, item);
                            }
                            catch (Exception exception)
                            {
                                // Reporting here lets the loop carry on with the next element, so
                                // one malformed entry does not cost the whole list.
                                CallError.ProcessNotification(args.Url, exception.Message);
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    Logging.Error(exception.Message);
                    // Partial results are discarded, so callers see either no items or a full
                    // parse, never both with an error.
                    totoItems = null;
                    args.Error = new CallError(CallError.ErrorTypes.Parse, 2, args.Url, exception.Message);
                }
            });
 
 
            // totoItems is null exactly when parsing was skipped or aborted; a reply whose
            // optional list check fails yields an empty dictionary instead.
            return new Core.BL.Managers.BetsManager.GetTotoListCompletedEventArgs(totoItems, stuffToDoCount, args.Error);
        }
    }
}
