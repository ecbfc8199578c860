/*
 * Turns server replies about toto bets into event-args objects: one method handles the history of
 * completed bets, the other the history of wins. Each method does its parsing inside a task
 * started with Task.Factory.StartNew. The task writes into locals captured by the lambda, and
 * after the await those locals build the result. If the incoming call already carries an Error,
 * nothing is parsed: the result gets zero ids, a null list and that same error. A failure inside
 * one bet or rule sends a notification and skips only that item. A failure outside the items logs
 * the message, sets the list to null and replaces Error with a Parse CallError.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using Managers = Core.BL.Managers;

namespace Core.DAL
{
    /// <summary>
    /// Предоставляет методы для работы со ставками.
    /// </summary>
    public partial class BetsManager
    {
        #region Class members

        #region Methods

        #region Public methods

        /// <summary>
        /// Разбирает ответ сервера с историей завершённых ставок (тото).
        /// </summary>
        /// <param name="apiCallCompletedEventArgs">Результат вызова API.</param>
        /// <returns>История завершённых ставок (тото).</returns>
        public static async Task<Managers.BetsManager.GetTotoBetsCompletedEventArgs> GetTotoBetsCompletedAsync(
            ApiCallCompletedEventArgs apiCallCompletedEventArgs)
        {
            // These defaults reach the result unchanged when the call already failed or the reply
            // lacks the optional ids: zero for both ids and a null bet list.
            long idCustomer = 0L;
            long idCurrency = 0L;
            List<Managers.BetsManager.GetTotoBetsCompletedEventArgs.TotoBet> bets = null;
            // The lambda writes idCustomer, idCurrency and bets. They are read only after the
            // await, so the event args are always built from the finished parse.
            await Task.Factory.StartNew(() =>
            {
                // Parsing happens only when the API call reported no error. Otherwise the existing
                // error passes straight through to the result.
                if ((apiCallCompletedEventArgs.Error == null ? 0 : 1) == 0)
                {
                    IFormatProvider invariantCulture = CultureInfo.InvariantCulture;
                    // Bet dates must match this pattern exactly under the invariant culture. A
                    // mismatch makes ParseExact throw inside the per-bet try, so only that bet is
                    // dropped.
                    string format = "yyyy.MM.dd HH:mm:ss";
                    // The list is created before the try block. If the outer catch fires, it is
                    // set back to null, so callers see null for a failed parse and a possibly
                    // empty list for a successful one.
                    bets = new List<Managers.BetsManager.GetTotoBetsCompletedEventArgs.TotoBet>();
                    try
                    {
                        int num1;
                        // The int flags follow one pattern: 0 means the optional attribute was
                        // found, 1 means it was not. A missing IdCustomer or IdCurrency leaves the
                        // default of 0.
                        if (BaseParser.HasOptionalAttribute(apiCallCompletedEventArgs.Reply, "IdCustomer", typeof(long), "GetTotoBetsCompleted"))
                            num1 = 0;
                        else
                            num1 = 1;
                        if (num1 == 0)
                            idCustomer = (long)apiCallCompletedEventArgs.Reply["IdCustomer"];
                        int num2;
                        if (BaseParser.HasOptionalAttribute(apiCallCompletedEventArgs.Reply, "IdCurrency", typeof(long), "GetTotoBetsCompleted"))
                            num2 = 0;
                        else
                            num2 = 1;
                        if (num2 == 0)
                            idCurrency = (long)apiCallCompletedEventArgs.Reply["IdCurrency"];
                        // AvailableCurrencies is optional. The empty-dictionary fallback makes the
                        // CurrencyList check below fail, so the symbol map stays empty and no
                        // element gets a match flag.
                        object availableCurrencies = BaseParser.HasOptionalAttribute(apiCallCompletedEventArgs.Reply, "AvailableCurrencies", typeof(Dictionary<string, object>), "GetTotoBetsCompleted")
                            ? apiCallCompletedEventArgs.Reply["AvailableCurrencies"]
                            : new Dictionary<string, object>();
                        // This maps a currency Id to its Symbol string. Dictionary.Add throws on a
                        // duplicate Id, and because this code sits outside the per-bet try, that
                        // turns the whole reply into a Parse error.
                        Dictionary<long, string> dictionary = new Dictionary<long, string>();
                        int num3;
                        if (BaseParser.HasOptionalAttribute(availableCurrencies, "CurrencyList", typeof(List<object>), "GetTotoBetsCompleted"))
                        {
                            num3 = 0;
                        }
                        else
                        {
                            num3 = 1;
                        }
                        if (num3 == 0)
                        {
                            List<object>.Enumerator enumerator1 = ((availableCurrencies as Dictionary<string, object>)["CurrencyList"] as List<object>).GetEnumerator();
                            try
                            {
                                while (enumerator1.MoveNext())
                                {
                                    object current = enumerator1.Current;
                                    // The (long) cast unboxes and succeeds only if the boxed value
                                    // is exactly a long. Any other type throws
                                    // InvalidCastException and also fails the whole reply.
                                    dictionary.Add((long)(current as Dictionary<string, object>)["Id"], Convert.ToString((current as Dictionary<string, object>)["Symbol"]));
                                }
                            }
                            finally
                            {
                                enumerator1.Dispose();
                            }
                        }
                        int num4;
                        if (BaseParser.HasOptionalAttribute(apiCallCompletedEventArgs.Reply, "BetsList", typeof(List<object>), "GetTotoBetsCompleted"))
                        {
                            num4 = 0;
                        }
                        else
                        {
                            num4 = 1;
                        }
                        if (num4 == 0)
                        {
                            // counter gives each bet an index for its context string, such as
                            // GetTotoBetsCompleted[3]. It is incremented before any checks, so a
                            // bet that fails still uses up its index and later bets keep their
                            // positions.
                            int counter = 0;
                            List<object>.Enumerator enumerator2 = (apiCallCompletedEventArgs.Reply["BetsList"] as List<object>).GetEnumerator();
                            try
                            {
                                while (enumerator2.MoveNext())
                                {
                                    object current = enumerator2.Current;
                                    // This try covers one bet. An exception anywhere from here to
                                    // bets.Add drops only this bet and continues with the next
                                    // entry in BetsList.
                                    try
                                    {
                                        Managers.BetsManager.GetTotoBetsCompletedEventArgs.TotoBet betd = new Managers.BetsManager.GetTotoBetsCompletedEventArgs.TotoBet();
                                        List<Managers.BetsManager.GetTotoBetsCompletedEventArgs.BetItemData> betItemDataList = new List<Managers.BetsManager.GetTotoBetsCompletedEventArgs.BetItemData>();
                                        string context = string.Format("GetTotoBetsCompleted[{0}]", counter);
                                        counter++;
                                        // Every field read below is preceded by a CheckAttribute
                                        // call that carries this bet's indexed context. IdCurrency
                                        // must unbox as a long and Date must parse with the fixed
                                        // format.
                                        BaseParser.CheckAttribute(current, "IdCurrency", typeof(long), context);
                                        betd.IdCurrency = (long)(current as Dictionary<string, object>)["IdCurrency"];
                                        BaseParser.CheckAttribute(current, "Date", typeof(string), context);
                                        betd.Date = DateTime.ParseExact(Convert.ToString((current as Dictionary<string, object>)["Date"]), format, invariantCulture);
                                        BaseParser.CheckAttribute(current, "Sum", typeof(double), context);
                                        betd.Sum = Convert.ToDouble((current as Dictionary<string, object>)["Sum"]);
                                        BaseParser.CheckAttribute(current, "Mark", typeof(string), context);
                                        betd.Mark = Convert.ToString((current as Dictionary<string, object>)["Mark"]);
                                        BaseParser.CheckAttribute(current, "BetItems", typeof(List<object>), context);
                                        // BetItems is a list whose entries are themselves lists.
                                        // Each inner list becomes one BetItemData, and each of its
                                        // values becomes one BetItemElement.
                                        List<object>.Enumerator enumerator3 = ((current as Dictionary<string, object>)["BetItems"] as List<object>).GetEnumerator();
                                        try
                                        {
                                            while (enumerator3.MoveNext())
                                            {
                                                object obj2 = enumerator3.Current;
                                                List<Managers.BetsManager.GetTotoBetsCompletedEventArgs.BetItemElement> betItemElementList = new List<Managers.BetsManager.GetTotoBetsCompletedEventArgs.BetItemElement>();
                                                List<object>.Enumerator enumerator4 = (obj2 as List<object>).GetEnumerator();
                                                try
                                                {
                                                    while (enumerator4.MoveNext())
                                                    {
                                                        // Each element is taken as its string form, whatever
                                                        // type the reply used.
                                                        string str = Convert.ToString(enumerator4.Current);
                                                        bool? nullable = new bool?();
                                                        // With no currencies loaded the match flag stays
                                                        // null. Otherwise it is true or false, never null.
                                                        if (dictionary.Count > 0)
                                                        {
                                                            int num5;
                                                            // The lookup key is betItemDataList.Count, which is
                                                            // the zero-based position of the BetItems entry
                                                            // being built, not anything read from the element.
                                                            // For the third entry the key is 2: an element "X"
                                                            // is marked true only if key 2 exists and its symbol
                                                            // equals "X", and false if the key is missing or the
                                                            // symbol differs.
                                                            if (dictionary.ContainsKey((long)betItemDataList.Count))
                                                                num5 = 0;
                                                            else
                                                                num5 = 1;
                                                            nullable = new bool?(num5 == 0 && dictionary[(long)betItemDataList.Count] == str);
                                                        }
                                                        // Elements keep the order of the inner list, and
                                                        // every element in the same entry is compared
                                                        // against the same map value.
                                                        betItemElementList.Add(new Managers.BetsManager.GetTotoBetsCompletedEventArgs.BetItemElement(str, nullable));
                                                    }
                                                }
                                                finally
                                                {
                                                    enumerator4.Dispose();
                                                }
                                                // The entry is appended only after its inner loop
                                                // ends. That append raises betItemDataList.Count,
                                                // and the next entry is then compared using the next
                                                // key.
                                                betItemDataList.Add(new Managers.BetsManager.GetTotoBetsCompletedEventArgs.BetItemData(betItemElementList));
                                            }
                                        }
                                        finally
                                        {
                                            enumerator3.Dispose();
                                        }
                                        // A bet reaches the list only after every field and every
                                        // entry has parsed, so partly built bets are never added.
                                        betd.Bet = betItemDataList;
                                        bets.Add(betd);
                                    }
                                    catch (Exception ex)
                                    {
                                        // Problems with a single bet are reported against the
                                        // request URL instead of failing the whole reply.
                                        CallError.ProcessNotification(apiCallCompletedEventArgs.Url, ex.Message);
                                    }
                                }
                            }
                            finally
                            {
                                enumerator2.Dispose();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // This catch handles failures outside the per-bet try: the optional ids,
                        // the currency list, or an enumeration that cannot start.
                        Logging.Error(ex.Message);
                        bets = null;
                        // Replacing Error means the returned args carry a Parse error and a null
                        // list. Ids that were read before the failure are still passed on.
                        apiCallCompletedEventArgs.Error = new CallError(CallError.ErrorTypes.Parse, 2L, apiCallCompletedEventArgs.Url, ex.Message, null, null);
                    }
                }
            });
            // Built after the task finishes, so it always reflects the final values of the
            // captured locals and the possibly replaced Error.
            Managers.BetsManager.GetTotoBetsCompletedEventArgs totoBetsCompletedEventArgs = new Managers.BetsManager.GetTotoBetsCompletedEventArgs(idCustomer, idCurrency, bets, apiCallCompletedEventArgs.Error);
            return totoBetsCompletedEventArgs;
        }

        /// <summary>
        /// Разбирает ответ сервера с историей выигрышей (тото).
        /// </summary>
        /// <param name="apiCallCompletedEventArgs">Результат вызова API.</param>
        /// <returns>История выигрышей (тото).</returns>
        public static async Task<Managers.BetsManager.GetTotoWinBetsCompletedEventArgs> GetTotoWinBetsCompletedAsync(
            ApiCallCompletedEventArgs apiCallCompletedEventArgs)
        {
            // The list stays null when the call already failed. idCurrency stays 0 unless the
            // reply is parsed far enough to read it.
            long idCurrency = 0L;
            List<Managers.BetsManager.GetTotoWinBetsCompletedEventArgs.TotoWinBet> bets = null;
            await Task.Factory.StartNew(() =>
            {
                if ((apiCallCompletedEventArgs.Error == null ? 0 : 1) == 0)
                {
                    bets = new List<Managers.BetsManager.GetTotoWinBetsCompletedEventArgs.TotoWinBet>();
                    try
                    {
                        // Here IdCurrency goes through CheckAttribute and not the
                        // optional-attribute check used for the bets history. It is read outside
                        // the per-rule try, so a failure here makes the whole reply a Parse error.
                        BaseParser.CheckAttribute(apiCallCompletedEventArgs.Reply, "IdCurrency", typeof(long), "GetTotoWinBetsCompleted");
                        idCurrency = (long)apiCallCompletedEventArgs.Reply["IdCurrency"];
                        BaseParser.CheckAttribute(apiCallCompletedEventArgs.Reply, "Rules", typeof(Dictionary<string, object>), "GetTotoWinBetsCompleted");
                        // Rules is a dictionary whose keys are never used; only its values are
                        // parsed. Win records are added in the dictionary's enumeration order.
                        using (var enumerator = (apiCallCompletedEventArgs.Reply["Rules"] as Dictionary<string, object>).GetEnumerator())
                        {
                            while (enumerator.MoveNext())
                            {
                                var keyValuePair = (KeyValuePair<string, object>)enumerator.Current;
                                try
                                {
                                    // This try covers one rule. If any field fails its check or
                                    // cast, that rule is reported and skipped, and the other rules
                                    // still load.
                                    Managers.BetsManager.GetTotoWinBetsCompletedEventArgs.TotoWinBet totoWinBet = new Managers.BetsManager.GetTotoWinBetsCompletedEventArgs.TotoWinBet();
                                    BaseParser.CheckAttribute(keyValuePair.Value, "BetsCount", typeof(long), "GetTotoWinBetsCompleted");
                                    totoWinBet.BetsCount = (long)(keyValuePair.Value as Dictionary<string, object>)["BetsCount"];
                                    BaseParser.CheckAttribute(keyValuePair.Value, "Sum", typeof(double), "GetTotoWinBetsCompleted");
                                    totoWinBet.Sum = Convert.ToDouble((keyValuePair.Value as Dictionary<string, object>)["Sum"]);
                                    BaseParser.CheckAttribute(keyValuePair.Value, "Mark", typeof(string), "GetTotoWinBetsCompleted");
                                    totoWinBet.Mark = Convert.ToString((keyValuePair.Value as Dictionary<string, object>)["Mark"]);
                                    BaseParser.CheckAttribute(keyValuePair.Value, "WinJ", typeof(long), "GetTotoWinBetsCompleted");
                                    totoWinBet.WinJ = (long)(keyValuePair.Value as Dictionary<string, object>)["WinJ"];
                                    BaseParser.CheckAttribute(keyValuePair.Value, "PercentJ", typeof(double), "GetTotoWinBetsCompleted");
                                    totoWinBet.PercentJ = Convert.ToDouble((keyValuePair.Value as Dictionary<string, object>)["PercentJ"]);
                                    BaseParser.CheckAttribute(keyValuePair.Value, "Win14", typeof(long), "GetTotoWinBetsCompleted");
                                    totoWinBet.Win14 = (long)(keyValuePair.Value as Dictionary<string, object>)["Win14"];
                                    BaseParser.CheckAttribute(keyValuePair.Value, "Percent14", typeof(double), "GetTotoWinBetsCompleted");
                                    totoWinBet.Percent14 = Convert.ToDouble((keyValuePair.Value as Dictionary<string, object>)["Percent14"]);
                                    BaseParser.CheckAttribute(keyValuePair.Value, "Win13", typeof(long), "GetTotoWinBetsCompleted");
                                    totoWinBet.Win13 = (long)(keyValuePair.Value as Dictionary<string, object>)["Win13"];
                                    BaseParser.CheckAttribute(keyValuePair.Value, "Percent13", typeof(double), "GetTotoWinBetsCompleted");
                                    totoWinBet.Percent13 = Convert.ToDouble((keyValuePair.Value as Dictionary<string, object>)["Percent13"]);
                                    BaseParser.CheckAttribute(keyValuePair.Value, "Win12", typeof(long), "GetTotoWinBetsCompleted");
                                    totoWinBet.Win12 = (long)(keyValuePair.Value as Dictionary<string, object>)["Win12"];
                                    BaseParser.CheckAttribute(keyValuePair.Value, "Percent12", typeof(double), "GetTotoWinBetsCompleted");
                                    totoWinBet.Percent12 = Convert.ToDouble((keyValuePair.Value as Dictionary<string, object>)["Percent12"]);
                                    BaseParser.CheckAttribute(keyValuePair.Value, "Win11", typeof(long), "GetTotoWinBetsCompleted");
                                    totoWinBet.Win11 = (long)(keyValuePair.Value as Dictionary<string, object>)["Win11"];
                                    BaseParser.CheckAttribute(keyValuePair.Value, "Percent11", typeof(double), "GetTotoWinBetsCompleted");
                                    totoWinBet.Percent11 = Convert.ToDouble((keyValuePair.Value as Dictionary<string, object>)["Percent11"]);
                                    BaseParser.CheckAttribute(keyValuePair.Value, "Win10", typeof(long), "GetTotoWinBetsCompleted");
                                    totoWinBet.Win10 = (long)(keyValuePair.Value as Dictionary<string, object>)["Win10"];
                                    BaseParser.CheckAttribute(keyValuePair.Value, "Percent10", typeof(double), "GetTotoWinBetsCompleted");
                                    totoWinBet.Percent10 = Convert.ToDouble((keyValuePair.Value as Dictionary<string, object>)["Percent10"]);
                                    BaseParser.CheckAttribute(keyValuePair.Value, "Win9", typeof(long), "GetTotoWinBetsCompleted");
                                    totoWinBet.Win9 = (long)(keyValuePair.Value as Dictionary<string, object>)["Win9"];
                                    BaseParser.CheckAttribute(keyValuePair.Value, "Percent9", typeof(double), "GetTotoWinBetsCompleted");
                                    totoWinBet.Percent9 = Convert.ToDouble((keyValuePair.Value as Dictionary<string, object>)["Percent9"]);
                                    BaseParser.CheckAttribute(keyValuePair.Value, "ToPay", typeof(double), "GetTotoWinBetsCompleted");
                                    totoWinBet.ToPay = Convert.ToDouble((keyValuePair.Value as Dictionary<string, object>)["ToPay"]);
                                    // A record is added only after all of its fields, ending with
                                    // ToPay, have been read.
                                    bets.Add(totoWinBet);
                                }
                                catch (Exception ex)
                                {
                                    // Per-rule failures are reported against the request URL, and
                                    // the loop goes on with the next rule.
                                    CallError.ProcessNotification(apiCallCompletedEventArgs.Url, ex.Message);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Reached when IdCurrency or Rules is missing or badly typed, or when
                        // enumerating Rules fails. The list is cleared and the call error is
                        // replaced with a Parse error.
                        Logging.Error(ex.Message);
                        bets = null;
                        apiCallCompletedEventArgs.Error = new CallError(CallError.ErrorTypes.Parse, 2L, apiCallCompletedEventArgs.Url, ex.Message, null, null);
                    }
                }
            });
            // Combines the currency id, the parsed records (or null) and the error as it stands
            // after parsing.
            Managers.BetsManager.GetTotoWinBetsCompletedEventArgs totoWinBetsCompletedEventArgs = new Managers.BetsManager.GetTotoWinBetsCompletedEventArgs(idCurrency, bets, apiCallCompletedEventArgs.Error);
            return totoWinBetsCompletedEventArgs;
        }

        #endregion
        #endregion
        #endregion
    }
}
