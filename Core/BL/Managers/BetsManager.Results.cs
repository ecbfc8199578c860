/*
 * Holds the part of BetsManager that marks coefficient changes between two market snapshots, plus
 * the event-argument classes that carry API call results. DetermineChanges walks a new and an old
 * snapshot in step, matching container id, row key, group key and coefficient key at each level.
 * It writes a direction and a timestamp into the new snapshot's coefficient objects and only reads
 * the old snapshot. Each event-argument class hands its CallError to BaseApiCallCompletedEventArgs
 * and holds the reply data. Some constructors leave fields at their defaults. The Mains and Extras
 * dictionaries in the socket and extras arguments have the same inner shape that DetermineChanges
 * takes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;

using Core.DL;

namespace Core.BL.Managers
{
    public static partial class BetsManager
    {
        #region Methods
        /// <summary>
        /// Works in place on the objects in newValues, so the caller sees the flags without any
        /// return value. A coefficient is compared only when its container, row and group keys all
        /// exist in both snapshots. For example, old 1.85 and new 1.90 gives Up, and old 2.10 and
        /// new 1.95 gives Down.
        /// </summary>
        public static void DetermineChanges(Dictionary<long, SportEvent.GroupsContainer> oldValues,
            Dictionary<long, SportEvent.GroupsContainer> newValues)
        {
            // A container id that oldValues lacks is skipped whole, so none of its coefficients
            // are marked, not even as new.
            foreach (KeyValuePair<long, SportEvent.GroupsContainer> Ext in newValues)
            {
                if (!oldValues.ContainsKey(Ext.Key)) continue;

                SportEvent.GroupsContainer OldExt = oldValues[Ext.Key];

                foreach (KeyValuePair<string, SportEvent.GroupsRow> Row in Ext.Value.Rows)
                {
                    // Rows and groups missing from the old snapshot are skipped the same way, so a
                    // new row or group gets no highlight.
                    if (!OldExt.Rows.ContainsKey(Row.Key)) continue;

                    SportEvent.GroupsRow OldRow = OldExt.Rows[Row.Key];

                    foreach (KeyValuePair<string, BetsGroup> Group in Row.Value.Groups)
                    {
                        if (!OldRow.Groups.ContainsKey(Group.Key)) continue;

                        BetsGroup OldGroup = OldRow.Groups[Group.Key];

                        foreach (KeyValuePair<string, BetCoefficient> Coefficient in Group.Value.Coefficients)
                        {
                            // A coefficient key that is absent from the matching old group counts
                            // as a rise and is flagged Up.
                            if (!OldGroup.Coefficients.ContainsKey(Coefficient.Key))
                            {
                                Coefficient.Value.IsChanged = BetCoefficient.ChangeDirection.Up;
                                // The highlight time is local DateTime.Now, taken separately for
                                // each coefficient. Timestamps within one pass can therefore
                                // differ slightly.
                                Coefficient.Value.HighlightTimestamp = DateTime.Now;
                                continue;
                            }

                            BetCoefficient OldCoefficient = OldGroup.Coefficients[Coefficient.Key];

                            // When the old and new values are equal, neither branch runs.
                            // IsChanged and HighlightTimestamp then keep whatever the new object
                            // already held.
                            if (OldCoefficient.Value > Coefficient.Value.Value)
                            {
                                Coefficient.Value.IsChanged = BetCoefficient.ChangeDirection.Down;
                                Coefficient.Value.HighlightTimestamp = DateTime.Now;
                            }
                            else if (OldCoefficient.Value < Coefficient.Value.Value)
                            {
                                Coefficient.Value.IsChanged = BetCoefficient.ChangeDirection.Up;
                                Coefficient.Value.HighlightTimestamp = DateTime.Now;
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region Event arguments
        /// <summary>
        /// Result of a toto list request. Reply is keyed by a long id, and TotalItemsCount is the
        /// total number of items reported.
        /// </summary>
        public class GetTotoListCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public Dictionary<long, TotoItem> Reply;
            public double MinBet;
            public long TotalItemsCount;

            /// <summary>
            /// This overload leaves MinBet at its default of 0, so readers cannot tell an unset
            /// minimum from a real zero.
            /// </summary>
            public GetTotoListCompletedEventArgs(Dictionary<long, TotoItem> Reply, long TotalItemsCount, CallError error)
                : base(error)
            {
                this.Reply = Reply;
                this.TotalItemsCount = TotalItemsCount;
            }

            /// <summary>
            /// Takes the total as an int and widens it to the long field, so only counts up to
            /// int.MaxValue can be passed here.
            /// </summary>
            public GetTotoListCompletedEventArgs(Dictionary<long, TotoItem> Reply, double MinBet, int TotalItemsCount, CallError error)
                : base(error)
            {
                this.MinBet = MinBet;
                this.Reply = Reply;
                this.TotalItemsCount = TotalItemsCount;
            }
        }
        /// <summary>
        /// Result of a request for toto bets, holding one page of TotoBet entries with the bet and
        /// page totals.
        /// </summary>
        public class GetTotoBetsCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            private long _PagesCount;
            private long _BetsCount;
            private long _WinCount;
            private List<TotoBet> _BetsList;

            public long PagesCount
            {
                get { return _PagesCount; }
                set { _PagesCount = value; }
            }

            public long BetsCount
            {
                get { return _BetsCount; }
                set { _BetsCount = value; }
            }

            public long WinCount
            {
                get { return _WinCount; }
                set { _WinCount = value; }
            }

            public List<TotoBet> BetsList
            {
                get { return _BetsList; }
                set { _BetsList = value; }
            }

            /// <summary>
            /// WinCount is not set here and stays 0 unless the caller assigns it afterwards.
            /// </summary>
            public GetTotoBetsCompletedEventArgs(long BetsCount, long PagesCount, List<TotoBet> BetsList, CallError error)
                : base(error)
            {
                this.BetsCount = BetsCount;
                this.PagesCount = PagesCount;
                this.BetsList = BetsList;
            }
            /// <summary>
            /// One symbol at one position of a toto bet. IsRight is nullable, so besides true and
            /// false it can carry no value at all.
            /// </summary>
            public class BetItemElement
            {
                private string _Symbol;
                private bool? _IsRight;

                public string Symbol
                {
                    get { return _Symbol; }
                    set { _Symbol = value; }
                }

                public bool? IsRight
                {
                    get { return _IsRight; }
                    set { _IsRight = value; }
                }

                public BetItemElement(string Symbol, bool? IsRight)
                {
                    this.Symbol = Symbol;
                    this.IsRight = IsRight;
                }
            }

            /// <summary>
            /// The list of symbols chosen for one position of a bet. ToString turns it into display
            /// text.
            /// </summary>
            public class BetItemData
            {
                private List<BetItemElement> _BetData;

                public List<BetsManager.GetTotoBetsCompletedEventArgs.BetItemElement> BetData
                {
                    get { return _BetData; }
                    set { _BetData = value; }
                }

                public BetItemData(List<BetsManager.GetTotoBetsCompletedEventArgs.BetItemElement> BetData)
                {
                    this.BetData = BetData;
                }

                /// <summary>
                /// Returns null, not an empty string, when BetData is null or empty. Otherwise it
                /// appends each symbol and puts a slash after every symbol that differs from the
                /// last element's symbol. The test compares symbol text, not position. For example,
                /// symbols 1, X, 2 give the last symbol 2, and the output is "1/X/2".
                /// </summary>
                public override string ToString()
                {
                    if (BetData == null) return null;
                    if (BetData.Count < 1) return null;

                    // Builds the text with repeated string concatenation, which is fine for the
                    // few symbols in a single position.
                    string txt = "";

                    string symbol = BetData[BetData.Count - 1].Symbol;
                    foreach (BetItemElement Element in BetData)
                    {
                        txt += Element.Symbol == symbol ? Element.Symbol : Element.Symbol + "/";
                    }
                    return txt;
                }
            }

            /// <summary>
            /// One placed toto bet. Bet holds one BetItemData per position, and the other fields
            /// are plain values copied from the reply.
            /// </summary>
            public class TotoBet
            {
                private List<BetItemData> _Bet;
                private string _Mark;
                private long _IdCurrency;
                private DateTime _Date;
                private long _IdToto;
                private double _Sum;

                public List<BetItemData> Bet
                {
                    get { return _Bet; }
                    set { _Bet = value; }
                }

                public string Mark
                {
                    get { return _Mark; }
                    set { _Mark = value; }
                }

                public long IdCurrency
                {
                    get { return _IdCurrency; }
                    set { _IdCurrency = value; }
                }

                public DateTime Date
                {
                    get { return _Date; }
                    set { _Date = value; }
                }

                public long IdToto
                {
                    get { return _IdToto; }
                    set { _IdToto = value; }
                }

                public double Sum
                {
                    get { return _Sum; }
                    set { _Sum = value; }
                }
            }
        }

        /// <summary>
        /// Result of a winning-bets request. The constructor stores its RowsCount argument in
        /// ItemsCount, so the two names refer to the same number.
        /// </summary>
        public class GetTotoWinBetsCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            private long _ItemsCount;
            private List<TotoWinBet> _WinBetsList;

            public long ItemsCount
            {
            	get { return _ItemsCount; }
            	set { _ItemsCount = value; }
            }

            public List<TotoWinBet> WinBetsList
            {
                get { return _WinBetsList; }
                set { _WinBetsList = value; }
            }

            public GetTotoWinBetsCompletedEventArgs(long RowsCount, List<TotoWinBet> WinBetsList, CallError error)
                : base(error)
            {
                this.ItemsCount = RowsCount;
                this.WinBetsList = WinBetsList;
            }

            /// <summary>
            /// Plain data holder with no computation. Each WinN count is paired with the PercentN
            /// value of the same suffix, and WinJ goes with PercentJ.
            /// </summary>
            public class TotoWinBet
            {
                private string _Mark;
                private double _Sum;
                private long _BetsCount;
                private long _Win9;
                private long _Win10;
                private long _Win11;
                private long _Win12;
                private long _Win13;
                private long _Win14;
                private long _WinJ;
                private double _Percent9;
                private double _Percent10;
                private double _Percent11;
                private double _Percent12;
                private double _Percent13;
                private double _Percent14;
                private double _PercentJ;
                private double _ToPay;

                public string Mark
                {
                    get { return _Mark; }
                    set { _Mark = value; }
                }

                public double Sum
                {
                    get { return _Sum; }
                    set { _Sum = value; }
                }

                public long BetsCount
                {
                    get { return _BetsCount; }
                    set { _BetsCount = value; }
                }

                public long Win9
                {
                    get { return _Win9; }
                    set { _Win9 = value; }
                }

                public long Win10
                {
                    get { return _Win10; }
                    set { _Win10 = value; }
                }

                public long Win11
                {
                    get { return _Win11; }
                    set { _Win11 = value; }
                }

                public long Win12
                {
                    get { return _Win12; }
                    set { _Win12 = value; }
                }

                public long Win13
                {
                    get { return _Win13; }
                    set { _Win13 = value; }
                }

                public long Win14
                {
                    get { return _Win14; }
                    set { _Win14 = value; }
                }

                public long WinJ
                {
                    get { return _WinJ; }
                    set { _WinJ = value; }
                }

                public double Percent9
                {
                    get { return _Percent9; }
                    set { _Percent9 = value; }
                }

                public double Percent10
                {
                    get { return _Percent10; }
                    set { _Percent10 = value; }
                }

                public double Percent11
                {
                    get { return _Percent11; }
                    set { _Percent11 = value; }
                }

                public double Percent12
                {
                    get { return _Percent12; }
                    set { _Percent12 = value; }
                }

                public double Percent13
                {
                    get { return _Percent13; }
                    set { _Percent13 = value; }
                }

                public double Percent14
                {
                    get { return _Percent14; }
                    set { _Percent14 = value; }
                }

                public double PercentJ
                {
                    get { return _PercentJ; }
                    set { _PercentJ = value; }
                }

                public double ToPay
                {
                    get { return _ToPay; }
                    set { _ToPay = value; }
                }
            }
        }

        public class TotoCheckoutCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            /// <summary>
            /// Only GeneralError (-1) and BetsAreUnawailable (21) have explicit values. The others
            /// count up from OK, so OK is 0, TechnicalError 1 and so on up to
            /// BelCurrencyIsNotAvailable at 7. Inserting or reordering members in that run shifts
            /// every later value.
            /// </summary>
            public enum Status
            {
                GeneralError = -1,
                OK,
                TechnicalError,
                BalanceExeeded,
                BettingStoped,
                BetsCountLessThan14,
                SumUnderflow,
                GuestAccount,
                BelCurrencyIsNotAvailable,

                BetsAreUnawailable = 21
            }

            private Status _TotoStatus;
            /// <summary>
            /// Hash is stored exactly as the caller passes it, and no code here reads or checks it.
            /// </summary>
            private string _Hash;

            public Status TotoStatus
            {
                get { return _TotoStatus; }
                set { _TotoStatus = value; }
            }

            public string Hash
            {
                get { return _Hash; }
                set { _Hash = value; }
            }

			/// <summary>
			/// The text the screen shows for a status other than OK.
			/// </summary>
			public string StatusString { get; set; }

            /// <summary>
            /// StatusString is not set here and stays null until someone assigns it.
            /// </summary>
            public TotoCheckoutCompletedEventArgs(Status Status, string Hash, CallError error)
                : base(error)
            {
                this.TotoStatus = Status;
                this.Hash = Hash;
            }
        }

        /// <summary>
        /// Carries a socket message together with whichever parsed data the caller has. Each of the
        /// three constructors fills a different subset of fields, and the unfilled ones stay null,
        /// so handlers must check for null before use.
        /// </summary>
        public class WebSocketMessageReceivedEventArgs : BaseApiCallCompletedEventArgs
        {
            private WebSocketMessageRawDataReceivedEventArgs _WebSocketMessageArgs;
            /// <summary>
            /// The outer key is a long id. Each inner dictionary has the same shape that
            /// DetermineChanges compares.
            /// </summary>
            private Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>> _Mains;
            private Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>> _Extras;
            private Dictionary<long, SportType> _Sports;

            public WebSocketMessageRawDataReceivedEventArgs WebSocketMessageArgs
            {
                get { return _WebSocketMessageArgs; }
                set { _WebSocketMessageArgs = value; }
            }

            public Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>> Mains
            {
                get { return _Mains; }
                set { _Mains = value; }
            }

            public Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>> Extras
            {
                get { return _Extras; }
                set { _Extras = value; }
            }

            public Dictionary<long, SportType> Sports
            {
                get { return _Sports; }
                set { _Sports = value; }
            }

            /// <summary>
            /// Sets only Sports and the raw message, so Mains and Extras stay null.
            /// </summary>
            public WebSocketMessageReceivedEventArgs(Dictionary<long, SportType> Sports, WebSocketMessageRawDataReceivedEventArgs WebSocketMessageArgs, CallError error)
                : base(error)
            {
                this.Sports = Sports;
                this.WebSocketMessageArgs = WebSocketMessageArgs;
            }

            /// <summary>
            /// Sets the market dictionaries and the raw message but leaves Sports null.
            /// </summary>
            public WebSocketMessageReceivedEventArgs(Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>> Mains, Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>> Extras, WebSocketMessageRawDataReceivedEventArgs WebSocketMessageArgs, CallError error)
                : base (error)
            {
                this.Mains = Mains;
                this.Extras = Extras;
                this.WebSocketMessageArgs = WebSocketMessageArgs;
            }

            /// <summary>
            /// The only overload that fills all four data fields. The sports dictionary comes last,
            /// after the error.
            /// </summary>
            public WebSocketMessageReceivedEventArgs(Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>> Mains, Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>> Extras, WebSocketMessageRawDataReceivedEventArgs WebSocketMessageArgs, CallError error, Dictionary<long, SportType> Sports)
            :base(error)
            {
                this.Mains = Mains;
                this.Extras = Extras;
                this.WebSocketMessageArgs = WebSocketMessageArgs;
                this.Sports = Sports;
            }
        }


        /// <summary>
        /// Success is never set by the constructor, so it stays false unless assigned later.
        /// </summary>
        public class GetSportsCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public Dictionary<long, SportType> Reply;
            public bool Success;

            public GetSportsCompletedEventArgs(Dictionary<long, SportType> reply, CallError error)
                : base(error)
            {
                this.Reply = reply;
            }
        }

        /// <summary>
        /// Reply has the same nested shape as WebSocketMessageReceivedEventArgs.Extras, so one
        /// snapshot of either can be compared to the other, container by container, with
        /// DetermineChanges.
        /// </summary>
        public class GetExtrasCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>> Reply;
            public GetExtrasCompletedEventArgs(Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>> reply, CallError error)
                : base(error)
            {
                this.Reply = reply;
            }
        }


        #endregion
    }
}
