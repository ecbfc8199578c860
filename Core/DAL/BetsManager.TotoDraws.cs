/*
 * Turns server replies that are already decoded into nested string-keyed dictionaries into toto
 * draw and checkout results. Each method does its parsing inside a task started with
 * Task.Factory.StartNew, awaits it, and then builds its result from the locals that task filled
 * in. Both methods skip parsing when args.Error is already set and pass that error through
 * unchanged. A parse failure is logged, written back onto args as a Parse CallError with code 2,
 * and returned in the result. GetTotoListAsync also groups the draw's events into championships.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

using Core.BL;
using Core.DL;


namespace Core.DAL
{
	public partial class BetsManager
	{
        #region Get Totos

        /// <summary>
        /// Reads one draw from the reply's "items" value, which is checked as a dictionary and not
        /// a list, so the returned dictionary holds at most one entry, keyed by the draw id. It is
        /// null when args arrived with an error or when any required draw field fails. sum and
        /// userStatus are never assigned here, so the result carries 0 for both.
        /// </summary>
        public async Task<Core.BL.Managers.BetsManager.GetTotoListCompletedEventArgs> GetTotoListAsync(ApiCallCompletedEventArgs args)
		{
            Dictionary<long, TotoItem> list = null;
            double sum = 0;
            int userStatus = 0;

            await Task.Factory.StartNew(() =>
            {
                if (args.Error == null)
                {
                    var format = CultureInfo.InvariantCulture;
                    // ParseExact accepts only this exact layout: two-digit day and month,
                    // four-digit year, and 24-hour time with seconds. Any other layout throws
                    // FormatException, which fails the whole draw when it comes from the draw's
                    // date but drops only that one event inside the events loop.
                    const string dateTimeFormat = "dd.MM.yyyy HH:mm:ss";

                    list = new Dictionary<long, TotoItem>();

                    try
                    {
                        BaseParser.CheckAttribute(args.Reply, "items", typeof(Dictionary<string, object>), "");
                        var v = args.Reply["items"];

                        BaseParser.CheckAttribute(v, "id", typeof (long), "items");
                        // The draw id is read first because every later error context string
                        // embeds it.
                        var ttItem = new TotoItem((Int64) (v as Dictionary<string, object>)["id"]);

                        // message and baseMinBet are read from the top level of the reply, next to
                        // items, not from inside the draw object.
                        BaseParser.CheckAttribute(args.Reply, "message", typeof (string), "");
                        ttItem.Hash = Convert.ToString(args.Reply["message"]);

                        BaseParser.CheckAttribute(args.Reply, "baseMinBet", typeof (double), "");
                        ttItem.BaseMinBet = Convert.ToDecimal(args.Reply["baseMinBet"]);

                        // When HasOptionalAttribute returns false, VjStatus is simply not
                        // assigned.
                        if (BaseParser.HasOptionalAttribute(v, "vjStatus", typeof (long)))
                            ttItem.VjStatus = (Int64) (v as Dictionary<string, object>)["vjStatus"];

                        BaseParser.CheckAttribute(v, "date", typeof (string),
                            string.Format("items item id={0}", ttItem.Id));
                        ttItem.Date = DateTime.ParseExact(
                            Convert.ToString((v as Dictionary<string, object>)["date"]), dateTimeFormat, format);

                        BaseParser.CheckAttribute(v, "name", typeof (string),
                            string.Format("items item id={0}", ttItem.Id));
                        var name = Convert.ToString((v as Dictionary<string, object>)["name"]);
                        // Everything after the first space is kept. For example, "12 Super" gives
                        // "Super", while " Super" (space at index 0) and "Tour " (nothing after
                        // the space) are both kept whole.
                        var index = name.IndexOf(' ');
                        ttItem.Name = (index > 0 && name.Count() > index + 1) ? name.Substring(index + 1) : name;

                        BaseParser.CheckAttribute(v, "pool", typeof (double),
                            string.Format("items item id={0}", ttItem.Id));
                        ttItem.Pool = Convert.ToDecimal((v as Dictionary<string, object>)["pool"]);

                        BaseParser.CheckAttribute(v, "jackpot", typeof (double),
                            string.Format("items item id={0}", ttItem.Id));
                        ttItem.Jackpot = Convert.ToDecimal((v as Dictionary<string, object>)["jackpot"]);

                        BaseParser.CheckAttribute(v, "bets", typeof (long),
                            string.Format("items item id={0}", ttItem.Id));
                        ttItem.BetsCount = (Int64) (v as Dictionary<string, object>)["bets"];

                        BaseParser.CheckAttribute(v, "vcount", typeof (long),
                            string.Format("items item id={0}", ttItem.Id));
                        ttItem.VariantsCount = (Int64) (v as Dictionary<string, object>)["vcount"];

                        BaseParser.CheckAttribute(v, "jackpotType", typeof (long),
                            string.Format("items item id={0}", ttItem.Id));
                        // The long is cast to the enum with no range check here, so a number
                        // outside the enum's named values is stored as it is.
                        ttItem.JackpotType =
                            (TotoItem.JackpotTypeEnum)
                            (Int64) (v as Dictionary<string, object>)["jackpotType"];

                        // A draw that has no typeId is treated as Football.
                        if (BaseParser.HasOptionalAttribute(v, "typeId", typeof (long),
                            string.Format("items item id={0}", ttItem.Id)))
                            ttItem.TypeId =
                                (TotoItem.TotoTypeId)(Int64) (v as Dictionary<string, object>)["typeId"];
                        else
                            ttItem.TypeId = TotoItem.TotoTypeId.Football;

                        // eventCnt numbers events from 1 in the order the server lists them. It
                        // advances only after an event passes every field check, so dropped events
                        // leave no gap. A repeated id is the exception: it fails at Add after the
                        // counter has already moved on.
                        int eventCnt = 1;
                        if (BaseParser.HasOptionalAttribute(v, "events", typeof (List<object>)))
                        {
                            var tmpChampList = new Dictionary<long, TotoBetItem>();
                            foreach (var v2 in (v as Dictionary<string, object>)["events"] as List<object>)
                            {
                                // Each event has its own try, so a malformed event is reported and
                                // dropped while the rest of the draw still parses.
                                try
                                {
                                    BaseParser.CheckAttribute(v2, "id", typeof (long), "events");
                                    var tdItem = new TotoBetItem((Int64) (v2 as Dictionary<string, object>)["id"],
                                        ttItem);
                                    BaseParser.CheckAttribute(v2, "date", typeof (string),
                                        string.Format("items item id={0}", ttItem.Id));
                                    tdItem.Date = DateTime.ParseExact(
                                        Convert.ToString((v2 as Dictionary<string, object>)["date"]),
                                        dateTimeFormat, format);
                                    BaseParser.CheckAttribute(v2, "game", typeof (string),
                                        string.Format("items item id={0}", ttItem.Id));
                                    tdItem.EventTitle = Convert.ToString((v2 as Dictionary<string, object>)["game"]);
                                    BaseParser.CheckAttribute(v2, "champ", typeof (string),
                                        string.Format("items item id={0}", ttItem.Id));
                                    tdItem.ChampName = Convert.ToString((v2 as Dictionary<string, object>)["champ"]);
                                    BaseParser.CheckAttribute(v2, "pWin1", typeof (double),
                                        string.Format("items item id={0}", ttItem.Id));
                                    tdItem.PWinFirst = Convert.ToDouble((v2 as Dictionary<string, object>)["pWin1"]);
                                    if (BaseParser.HasOptionalAttribute(v2, "score", typeof (string),
                                        string.Format("items item id={0}", ttItem.Id)))
                                        tdItem.Score = Convert.ToString((v2 as Dictionary<string, object>)["score"]);
                                    if (BaseParser.HasOptionalAttribute(v2, "choice", typeof (long),
                                        string.Format("items item id={0}", ttItem.Id)))
                                    {
                                        // Choice values 1, 2 and 3 set the first-team, draw and
                                        // second-team flags respectively.
                                        switch (
                                            (Int64) (v2 as Dictionary<string, object>)["choice"])
                                        {
                                            case 1:
                                                tdItem.IsFirstChecked = true;
                                                break;
                                            case 2:
                                                tdItem.IsDrawChecked = true;
                                                break;
                                            case 3:
                                                tdItem.IsSecondChecked = true;
                                                break;
                                        }
                                    }
                                    // pDraw and p2 are required, so an event that has only pWin1
                                    // is still dropped here.
                                    BaseParser.CheckAttribute(v2, "pDraw", typeof (double), string.Format("items item id={0}", ttItem.Id));
                                    tdItem.PWinDraw = Convert.ToDouble((v2 as Dictionary<string, object>)["pDraw"]);
                                    BaseParser.CheckAttribute(v2, "p2", typeof (double), string.Format("items item id={0}", ttItem.Id));
                                    tdItem.PWinSecond = Convert.ToDouble((v2 as Dictionary<string, object>)["p2"]);
                                    if (BaseParser.HasOptionalAttribute(v2, "p1", typeof (double),
                                        string.Format("items item id={0}", ttItem.Id)))
                                        tdItem.PFirst = Convert.ToDouble((v2 as Dictionary<string, object>)["p1"]);
                                    if (BaseParser.HasOptionalAttribute(v2, "pw2", typeof (double),
                                        string.Format("items item id={0}", ttItem.Id)))
                                        tdItem.PDraw = Convert.ToDouble((v2 as Dictionary<string, object>)["pw2"]);
                                    if (BaseParser.HasOptionalAttribute(v2, "pw1", typeof (double),
                                        string.Format("items item id={0}", ttItem.Id)))
                                        tdItem.PSecond = Convert.ToDouble((v2 as Dictionary<string, object>)["pw1"]);
                                    // "choice" is optional here as above, so an event without it
                                    // is kept and its Win is left unset.
                                    // Values other than 1 to 3 set no flag but are still stored in
                                    // Win.
                                    if (BaseParser.HasOptionalAttribute(v2, "choice", typeof (long),
                                        string.Format("items item id={0}", ttItem.Id)))
                                        tdItem.Win = (Int64) (v2 as Dictionary<string, object>)["choice"];
                                    BaseParser.CheckAttribute(v2, "sport", typeof (long),
                                        string.Format("items item id={0}", ttItem.Id));
                                    tdItem.IdSport = (Int64) (v2 as Dictionary<string, object>)["sport"];
                                    BaseParser.CheckAttribute(v2, "champ-id", typeof (long),
                                        string.Format("items item id={0}", ttItem.Id));
                                    tdItem.IdChamp = (Int64) (v2 as Dictionary<string, object>)["champ-id"];
                                    BaseParser.CheckAttribute(v2, "betline", typeof (long),
                                        string.Format("items item id={0}", ttItem.Id));
                                    tdItem.IdBetLine = (Int64) (v2 as Dictionary<string, object>)["betline"];
                                    BaseParser.CheckAttribute(v2, "team1", typeof (long),
                                        string.Format("items item id={0}", ttItem.Id));
                                    tdItem.IdFirstTeam = (Int64) (v2 as Dictionary<string, object>)["team1"];
                                    BaseParser.CheckAttribute(v2, "team2", typeof (long),
                                        string.Format("items item id={0}", ttItem.Id));
                                    tdItem.IdSecondTeam = (Int64) (v2 as Dictionary<string, object>)["team2"];
                                    // Order keeps the server's listing position even after the
                                    // later re-sort by id.
                                    tdItem.Order = eventCnt;
                                    eventCnt++;
                                    // Add throws on a repeated event id, and the catch below then
                                    // drops that later event.
                                    tmpChampList.Add(tdItem.Id, tdItem);
                                }
                                catch (Exception ex)
                                {
                                    // Unlike the outer catch, this one neither clears list nor
                                    // sets args.Error, so the draw is still returned without the
                                    // dropped event.
                                    CallError.ProcessNotification(args.Url, ex.Message);
                                }
                            }
                            // Events are re-sorted by event id and grouped by championship id, in
                            // the order each championship first appears. A championship id that
                            // comes back after another one joins its existing group.
                            tmpChampList = tmpChampList.OrderBy(pair => pair.Key).
                                ToDictionary(pair => pair.Key, pair => pair.Value);
                            ttItem.BetChampsList = new Dictionary<long, TotoChampItem>();
                            // A group is opened for each championship id not yet in the
                            // dictionary, including 0.
                            long curChampId = 0;
                            foreach (var bd in tmpChampList.Values)
                            {
                                // Each group takes its sport and name from the first event seen
                                // for that championship after sorting, which is its lowest-id
                                // event.
                                if (!ttItem.BetChampsList.ContainsKey(bd.IdChamp))
                                {
                                    curChampId = bd.IdChamp;
                                    var champItem = new TotoChampItem(bd.IdChamp);
                                    champItem.IdSport = bd.IdSport;
                                    champItem.Name = bd.ChampName;
                                    ttItem.BetChampsList.Add(champItem.Id, champItem);
                                }
                                // Event ids are already unique in tmpChampList, so this Add cannot
                                // collide within a group.
                                ttItem.BetChampsList[bd.IdChamp].BetsList.Add(bd.Id, bd);
                            }
                        }

                        // Prize tiers have no per-entry try, so one bad tier fails the whole draw,
                        // unlike events. Tiers keep server order, and TotoWinList is assigned only
                        // when tirages is present.
                        if (BaseParser.HasOptionalAttribute(v, "tirages", typeof (List<object>)))
                        {
                            var twList = new List<TotoItem.WinList>();
                            foreach (var tv in (v as Dictionary<string, object>)["tirages"] as List<object>)
                            {
                                BaseParser.CheckAttribute(tv, "winners", typeof (long), string.Format("items item id={0}", ttItem.Id));
                                // The key "winners" fills EventsCount, while "bets" below fills
                                // BetsCount. The reply keys and property names are paired exactly
                                // as written here.
                                var twItem = new TotoItem.WinList {EventsCount = (Int64) (tv as Dictionary<string, object>)["winners"]};
                                BaseParser.CheckAttribute(tv, "winning", typeof (double), string.Format("items item id={0}", ttItem.Id));
                                twItem.Sum = Convert.ToDecimal((tv as Dictionary<string, object>)["winning"]);
                                BaseParser.CheckAttribute(tv, "bets", typeof (long), string.Format("items item id={0}", ttItem.Id));
                                twItem.BetsCount = (Int64) (tv as Dictionary<string, object>)["bets"];
                                BaseParser.CheckAttribute(tv, "bet", typeof (double), string.Format("items item id={0}", ttItem.Id));
                                twItem.BetSum = Convert.ToDecimal((tv as Dictionary<string, object>)["bet"]);
                                BaseParser.CheckAttribute(tv, "rate", typeof (double), string.Format("items item id={0}", ttItem.Id));
                                twItem.PayPerRub = Convert.ToDecimal((tv as Dictionary<string, object>)["rate"]);
                                twList.Add(twItem);
                            }
                            ttItem.TotoWinList = twList;
                        }

                        // The draw is added only after every required part has parsed, so an
                        // exception earlier never leaves a partial draw in list.
                        list.Add(ttItem.Id, ttItem);
                    }
                    catch (Exception ex)
                    {
                        Logging.Error(ex.Message);
                        // Setting list to null, rather than leaving it empty, marks the failure in
                        // the result. The new error replaces args.Error, so the caller's args
                        // object carries it as well.
                        list = null;
                        args.Error = new CallError(CallError.ErrorTypes.Parse, 2, args.Url,
                            ex.Message, null, null);
                    }
                }
            });

            // This runs after the await, so it sees whatever values the task left in list and
            // args.Error.
            return new Core.BL.Managers.BetsManager.GetTotoListCompletedEventArgs(list, sum, userStatus, args.Error);
        }

        #endregion

        #region TotoCheckoutCompleted

        /// <summary>
        /// Reads the server's status code and message after a toto bet is submitted. Both fields
        /// are required. A missing or mistyped field becomes a parse error on args.
        /// </summary>
        public async Task<Core.BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs> GetTotoCheckoutAsync(ApiCallCompletedEventArgs args)
        {
            // These defaults, the enum's zero value and an empty string, are what the result
            // carries when args already had an error.
            var status = default(Core.BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs.Status);
            var message = string.Empty;

            await Task.Factory.StartNew(() =>
            {
                if (args.Error == null)
                {
                    try
                    {
                        BaseParser.CheckAttribute(args.Reply, "status", typeof (Int64), string.Empty);
                        // The long is cast to the Status enum with no range check here, so an
                        // unlisted code passes through as a number.
                        status = (Core.BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs.Status) (Int64) args.Reply["status"];
                        // If reading message fails after status was read, the result still carries
                        // that status next to the parse error.
                        BaseParser.CheckAttribute(args.Reply, "message", typeof (string), string.Empty);
                        message = Convert.ToString(args.Reply["message"]);
                    }
                    catch (Exception ex)
                    {
                        Logging.Error(ex.Message);
                        // The new error replaces args.Error, so the caller's args object also
                        // reports the parse failure.
                        args.Error = new CallError(CallError.ErrorTypes.Parse, 2, args.Url,
                            ex.Message, null, null);
                    }
                }
            });
            return new Core.BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs(status, message, args.Error);
        }

        #endregion


    }
}
