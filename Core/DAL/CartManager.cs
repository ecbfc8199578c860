/*
 * Turns API replies for the betting cart into the event-args objects callers receive, for both the
 * hybrid live cart and the older classic cart. Each public async method sends a request through a
 * private data source held by one shared instance, then passes the raw reply to a matching private
 * parser. The hybrid parsers first deserialize the reply into a HybridCart and store it in the
 * shared HybridCartManager.CurrentCart, so each request is built from the cart that the previous
 * reply left there. Parse failures are caught, logged, and reported as a Parse CallError in place
 * of the original error, with the cart result set to null.
 */
using Core.BL;
using Core.BL.HybridCart;
using Core.BL.Managers;
using Core.DL;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using static Core.BL.Managers.CartManager;
using static Core.BL.Managers.CartManager.CommonCheckoutCompletedEventArgs;
using static Core.DAL.CartParserMessages;

namespace Core.DAL {
    /// <summary>
    /// Acts as a process-wide singleton: the static helpers reach the data sources through the
    /// single instance held in _me.
    /// </summary>
    public class CartManager {
        /// <summary>
        /// Created once by the static constructor; the public static API methods call instance
        /// parsers and data sources through it.
        /// </summary>
        protected static CartManager _me;
        /// <summary>
        /// Data source for hybrid live-cart requests: add, quick bet and list.
        /// </summary>
        private HybridCartSource hybridCartSource;
        /// <summary>
        /// Data source for classic-cart requests; here it is used only for checkout status.
        /// </summary>
        private CartSource cartSource;

        static CartManager () {
            _me = new CartManager ();
        }

        /// <summary>
        /// Protected, so outside code cannot create extra instances, but a subclass could construct
        /// one and assign it to _me.
        /// </summary>
        protected CartManager () {
            hybridCartSource = new HybridCartSource ();
            cartSource = new CartSource ();
        }

        /// <summary>
        /// Copies every HybridCartItem into a new LiveCart.CartItem keyed by its Key, then copies
        /// each system except the one with Id 2. Callers read that system separately in
        /// ParseLiveCartTotals as the express total. Null or empty lists are skipped, so a reply
        /// with no items leaves the cart unchanged.
        /// </summary>
        public static void ParseLiveCartItems (Core.BL.LiveCart cart, HybridCart hybridCart) {
            if (hybridCart.Items != null && hybridCart.Items.Count > 0) {
                foreach (HybridCartItem hci in hybridCart.Items) {
                    LiveCart.CartItem liveItem = new LiveCart.CartItem ();
                    liveItem.Id = hci.Key;
                    liveItem.Position = hci.PosId;
                    liveItem.Name = hci.EventName;
                    liveItem.ChampName = hci.ChampName;
                    liveItem.EventId = hci.EventId;
                    // Uses the update event id only when it is positive. For example,
                    // IdEventForCartUpdate 0 with EventId 15 gives ParentEventId 15, and
                    // IdEventForCartUpdate 40 gives 40.
                    liveItem.ParentEventId = hci.IdEventForCartUpdate > 0 ? hci.IdEventForCartUpdate : hci.EventId;
                    liveItem.CoefficientValue = hci.Coefficient;
                    liveItem.Symbol = hci.Symbol;
                    liveItem.MaximumBet = hci.MaximumBet;
                    liveItem.Timestamp = hci.ModifyDate;
                    liveItem.Message = (hci.Message != null) ? hci.Message.Message : null;
                    liveItem.NumPer = hci.NumPer;
                    // The reply sends these flags as numbers, and only exactly 1 becomes true.
                    liveItem.IsLive = hci.IsLive == 1;
                    liveItem.IsOnlyOrdinar = hci.IsOnlyOrdinar == 1;
                    // A direct numeric cast: any EventStatus value is accepted, including one that
                    // matches no named member.
                    liveItem.BettingStatus = (LiveCart.CartItem.EventBettingStatus) hci.EventStatus;

                    // Items that have Ended keep the default IsActive. Any other item is active
                    // only while the server reports no status change (IsStatusChanged 0).
                    if (liveItem.BettingStatus != LiveCart.CartItem.EventBettingStatus.Ended) liveItem.IsActive = hci.IsStatusChanged == 0;

                    #region Template
                    liveItem.Group = hci.TemplateGroupKey;
                    liveItem.IdTemplate = hci.IdTemplate;
                    liveItem.ColName = hci.TemplateColumnKey;
                    liveItem.ModifyDate = hci.ModifyDate;
                    // LinkedValue is copied only while this setting is on. Otherwise it keeps its
                    // default, and the comparison below uses that default.
                    if (Core.BL.Managers.SettingsManager.IsSettingEnabled ("ViewTemlate")) liveItem.LinkedValue = hci.LinkedValue;
                    // Looks up the same line (same EventId and Position) in the shared live cart
                    // that is already held. From it the new item inherits the first coefficient
                    // seen and a change marker.
                    if (Core.BL.Managers.CartManager.liveCart != null && Core.BL.Managers.CartManager.liveCart.Items.Count > 0) {
                        var cartItem = Core.BL.Managers.CartManager.liveCart.Items.Values.Where (x => x.EventId == liveItem.EventId && x.Position == liveItem.Position).FirstOrDefault ();

                        if (cartItem != null) {
                            liveItem.FirstCoefficientValue = cartItem.FirstCoefficientValue;
                            // Any difference in LinkedValue is marked Up. The code never produces
                            // Down, so Up here means "changed" rather than a direction.
                            liveItem.SymbolChange = cartItem.LinkedValue == liveItem.LinkedValue ? ChangeDirection.None : ChangeDirection.Up;
                        }
                    }
                    #endregion

                    cart.Items.Add (liveItem.Id, liveItem);
                }
            }
            #region Systems
            if (hybridCart.Systems != null && hybridCart.Systems.Count > 0) {
                foreach (HybridCartSystem hybridCartSystem in hybridCart.Systems) {
                    if (hybridCartSystem.Id != 2) {
                        var cartSystem = new CommonBetSystem ();
                        cartSystem.Id = hybridCartSystem.Id;
                        cartSystem.Name = hybridCartSystem.Name;
                        // Capitalises the first letter, e.g. "double" becomes "Double". First()
                        // throws on an empty name and any member access throws on null; callers
                        // catch either and report it as a parse error.
                        cartSystem.Name = cartSystem.Name.First ().ToString ().ToUpper () + cartSystem.Name.Substring (1);
                        cartSystem.OverallCoefficientValue = hybridCartSystem.Coefficient;
                        cartSystem.VariantsCount = hybridCartSystem.VariantsCount;
                        cartSystem.ExpressSize = hybridCartSystem.ExpresSize;
                        cartSystem.MaximumBet = hybridCartSystem.MaximumBet;
                        cartSystem.BetsCount = hybridCartSystem.BetsCount;
                        cart.Systems.Add (cartSystem.Id, cartSystem);
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// A lighter copy than ParseLiveCartItems for results of a placed bet. It keeps the stake
        /// Sum and the RequestInfo but skips status, template and previous-cart matching. Entries
        /// are always LiveCart.CartItem, even when the target is a plain CommonCart.
        /// </summary>
        public static void ParseSuccessItems (CommonCart cart, HybridCart hybridCart) {
            LiveCart.CartItem liveItem;
            if (hybridCart.Items != null && hybridCart.Items.Count > 0) {
                foreach (HybridCartItem hci in hybridCart.Items) {
                    liveItem = new LiveCart.CartItem ();
                    liveItem.Id = hci.Key;
                    liveItem.Position = hci.PosId;
                    liveItem.Name = hci.EventName;
                    liveItem.EventId = hci.EventId;
                    liveItem.CoefficientValue = hci.Coefficient;
                    liveItem.Symbol = hci.Symbol;
                    liveItem.MaximumBet = hci.MaximumBet;
                    liveItem.IsLive = hci.IsLive == 1;
                    liveItem.Sum = hci.Sum;
                    liveItem.RequestInfo = hci.RequestInfo;
                    cart.Items.Add (liveItem.Id, liveItem);
                }
            }
        }

        /// <summary>
        /// Reads the Id 2 system as the express and writes its maximum bet and coefficient into the
        /// first entry of cart.Systems, or zeroes both when no Id 2 system exists. First() throws
        /// when cart.Systems is empty, which callers report as a parse error. The shared bonus
        /// percent is always set to a fixed 50 here.
        /// </summary>
        private static void ParseLiveCartTotals (Core.BL.LiveCart cart, HybridCart hybridCart) {
            cart.TimeStamp = hybridCart.TimeStamp;
            cart.Message = hybridCart.Message;
            if (hybridCart.Systems != null && hybridCart.Systems.Count > 0) {
                var express = hybridCart.Systems.FirstOrDefault (x => x.Id == 2);
                var firstSystem = cart.Systems.First ();
                if (express != null) {
                    firstSystem.Value.MaximumBet = express.MaximumBet;
                    firstSystem.Value.OverallCoefficientValue = express.Coefficient;
                } else {
                    firstSystem.Value.OverallCoefficientValue = 0;
                    firstSystem.Value.MaximumBet = 0;
                }
            }
            CommonCart.BonusPercent = 50;
        }

        /// <summary>
        /// Updates the coefficient of each system the cart already holds. A system the cart lacks
        /// is added only if OutBets has an entry with the same Id, and then only its coefficient is
        /// set. requestInfo is always returned as null.
        /// </summary>
        private static void ParseOtherCommonCart (CommonCart cart, HybridCart hybridCart, out CommonCheckoutCompletedEventArgs.RequestInfo requestInfo) {
            requestInfo = null;
            cart.TimeStamp = hybridCart.TimeStamp;
            if (hybridCart.Systems != null && hybridCart.Systems.Count > 0) {
                foreach (HybridCartSystem hybridCartSystem in hybridCart.Systems) {
                    if (cart.Systems.ContainsKey (hybridCartSystem.Id)) {
                        cart.Systems[hybridCartSystem.Id].OverallCoefficientValue = Convert.ToDecimal (hybridCartSystem.Coefficient);
                    } else {
                        var cg = hybridCart.OutBets?.FirstOrDefault (x => x.Id == hybridCartSystem.Id);

                        if (cg != null) {
                            cart.Systems.Add (hybridCartSystem.Id, new CommonBetSystem () {
                                OverallCoefficientValue = Convert.ToDecimal (hybridCartSystem.Coefficient)
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Round-trips the reply: fastJSON serializes the reply dictionary back to JSON, and
        /// Newtonsoft reads it as a HybridCart. The result replaces HybridCartManager.CurrentCart,
        /// so every later request and parse sees it.
        /// </summary>
        private static HybridCart ParseHybridCart (ApiCallCompletedEventArgs args) {
            var hybridCart = JsonConvert.DeserializeObject<HybridCart> (fastJSON.JSON.ToJSON (args.Reply));
            #region Set prev coefficient value
            var lastHybridCart = Core.BL.Managers.HybridCartManager.CurrentCart;
            // Cart already exists
            if (lastHybridCart != null) {
                var lastHybridCartItems = lastHybridCart.Items;
                if (lastHybridCartItems != null) {
                    // New cart is success
                    if (hybridCart != null && hybridCart.Items != null) {
                        // For each line in previous cart
                        foreach (var newItem in Core.BL.Managers.HybridCartManager.CurrentCart.Items) {
                            // Get same line in new cart
                            var sameOldItem = hybridCart.Items?.FirstOrDefault (x => x.Key == newItem.Key);
                            // Line is found in new cart and its coefficient change flag isn't set
                            if (sameOldItem != null && sameOldItem.IsCoefficientChanged == 0) {
                                // Set new prev. coefficient value
                                sameOldItem.PreviousCoefficientValue = newItem.Coefficient;
                            }
                        }
                    }
                }
            }
            #endregion
            // Overwritten even when the new cart has no items, which drops any
            // previous-coefficient history for the next reply.
            Core.BL.Managers.HybridCartManager.CurrentCart = hybridCart;
            return hybridCart;
        }

        /// <summary>
        /// Result defaults to GeneralError, so a transport error or a parse failure yields
        /// GeneralError with a null cart. Totals are parsed before items, and the reply's numeric
        /// Status is cast straight to ActionStatus.
        /// </summary>
        private LiveCartAddItemCompletedEventArgs ParseLiveCartAdd (ApiCallCompletedEventArgs args) {
            LiveCartAddItemCompletedEventArgs.ActionStatus result = LiveCartAddItemCompletedEventArgs.ActionStatus.GeneralError;
            HybridCart c = null;
            Core.BL.LiveCart lc = null;
            if (args.Error == null) {
                try {
                    lc = new Core.BL.LiveCart ();
                    // Updates the shared CurrentCart before the LiveCart is built. If parsing
                    // fails after this point, CurrentCart already holds the new reply.
                    c = ParseHybridCart (args);
                    ParseLiveCartTotals (lc, c);
                    ParseLiveCartItems (lc, c);
                    result = (LiveCartAddItemCompletedEventArgs.ActionStatus) c.Status;
                } catch (Exception ex) {
                    Logging.Error (ex.Message);
                    args.Error = new CallError (CallError.ErrorTypes.Parse, 2, args.Url, ex.Message);
                    lc = null;
                }
            }
            return new LiveCartAddItemCompletedEventArgs (lc, result, args.Error);
        }

        /// <summary>
        /// Reads the numeric Status attribute into the enum T through its decimal string, e.g. 3
        /// becomes "3", which gives the member with value 3. Enum.Parse accepts numbers with no
        /// named member, so IsDefined is checked too; any failure leaves t as it was. The returned
        /// string is always null.
        /// </summary>
        private string ParseEnumValue<T> (ApiCallCompletedEventArgs e, ref T t) where T : struct {
            string parseError = null;
            BaseParser.CheckAttribute (e.Reply, CMD_ATTR_LiveScores.Status, typeof (long), TYPE_ERROR_MESSAGE);
            long sLong = (long) e.Reply[CMD_ATTR_LiveScores.Status];
            try {
                t = (T) Enum.Parse (typeof (T), sLong.ToString ());
                if (!Enum.IsDefined (typeof (T), (object) sLong)) throw new Exception ("parse error");
            } catch (Exception) { }
            return parseError;
        }

        private LiveCartMakeQuickBetCompletedEventArgs ParseLiveCartMakeQuickBet (ApiCallCompletedEventArgs args) {
            HybridCart c = null;
            Core.BL.LiveCart lc = null;
            // -1 marks "no status" when the call or the parsing failed before a status was read.
            LiveCartMakeQuickBetCompletedEventArgs.ActionStatus result = (LiveCartMakeQuickBetCompletedEventArgs.ActionStatus) (-1);
            CommonCheckoutCompletedEventArgs.RequestInfo requestInfo = null;
            string specialMessage = null;
            // Quick-bet results keep the raw HybridCart as well, and its Message is passed on as
            // SpecialMessage.
            if (args.Error == null) {
                try {
                    c = ParseHybridCart (args);
                    result = (LiveCartMakeQuickBetCompletedEventArgs.ActionStatus) c.Status;
                    lc = new Core.BL.LiveCart ();
                    ParseSuccessItems (lc, c);
                    ParseOtherCommonCart (lc, c, out requestInfo);
                    specialMessage = c.Message;
                } catch (Exception ex) {
                    Logging.Error (ex.Message);
                    args.Error = new CallError (CallError.ErrorTypes.Parse, 2, args.Url, ex.Message);
                    lc = null;
                }
            }
            return new LiveCartMakeQuickBetCompletedEventArgs (lc, c, result, args.Error) { Request = requestInfo, SpecialMessage = specialMessage };
        }
        /// <summary>
        /// Clear and remove need nothing from the reply body; only the call's error is passed on.
        /// </summary>
        private LiveCartClearItemsCompletedEventArgs ParseLiveCartClear (ApiCallCompletedEventArgs args) {
            return new LiveCartClearItemsCompletedEventArgs (null, args.Error);
        }
        private LiveCartRemoveItemCompletedEventArgs ParseLiveCartRemove (ApiCallCompletedEventArgs args) {
            return new LiveCartRemoveItemCompletedEventArgs (null, args.Error);
        }

        /// <summary>
        /// Ranks items by writing LocalOrder. Items whose betting status is non-zero, or whose
        /// symbol or coefficient changed, come first in enumeration order, followed by the rest.
        /// For example, A unchanged, B with a changed coefficient and C with a changed status give
        /// B=0, C=1, A=2. The Items collection itself is not reordered, and carts with fewer than
        /// two items are left untouched.
        /// </summary>
        public static void SortCartItemsByChanges (CommonCart Cart) {
            if (Cart == null || Cart.Items == null || Cart.Items.Count < 2) return;

            var res = new List<CommonCartItem> ();

            int sym = 0;
            foreach (var item in Cart.Items.Values) {
                // BettingStatus exists on both the live and the classic item types, so each type
                // is checked through its own cast.
                bool statusChanged =
                    ((item as LiveCart.CartItem) != null && (item as LiveCart.CartItem).BettingStatus != 0) ||
                    ((item as Core.BL.Cart.CartItem) != null && (item as Core.BL.Cart.CartItem).BettingStatus != 0);
                if (!statusChanged &&
                    item.SymbolChange == ChangeDirection.None &&
                    item.CoefficientChange == ChangeDirection.None
                ) continue;

                item.LocalOrder = sym;
                sym++;

                res.Add (item);
            }

            // Collects every item not yet ranked so that the numbering continues after the changed
            // ones.
            var xSort = from i in Cart.Items.Values where !res.Contains (i) select i;

            foreach (CommonCartItem item in xSort.ToList ()) {
                item.LocalOrder = sym;
                sym++;
                res.Add (item);
            }
        }

        /// <summary>
        /// Builds two views of one checkout reply. lc is the full live cart with totals and items,
        /// for showing what changed. cc holds only the accepted lines with their sums. The status
        /// is stored on lc before the item parsing, so it is set even if a later step fails and lc
        /// is dropped.
        /// </summary>
        private LiveCartCheckoutCompletedEventArgs ParseLiveCartCheckout (ApiCallCompletedEventArgs args) {
            LiveCartCheckoutCompletedEventArgs.ActionStatus result = (LiveCartCheckoutCompletedEventArgs.ActionStatus) (-1);
            HybridCart res = null;
            Core.BL.LiveCart lc = null;
            CommonCart cc = null;
            CommonCheckoutCompletedEventArgs.RequestInfo requestInfo = null;
            string specialMessage = null;
            if (args.Error == null) {
                try {
                    res = ParseHybridCart (args);
                    result = (LiveCartCheckoutCompletedEventArgs.ActionStatus) res.Status;
                    lc = new Core.BL.LiveCart ();
                    lc.LastCheckoutCompletedStatus = result;
                    cc = new CommonCart ();
                    ParseLiveCartTotals (lc, res);
                    ParseLiveCartItems (lc, res);
                    // Ranking is needed only when the server reports line changes (either
                    // LineChanges status), so the changed lines can be shown first.
                    if (result == LiveCartCheckoutCompletedEventArgs.ActionStatus.LineChanges2 || result == LiveCartCheckoutCompletedEventArgs.ActionStatus.LineChanges) SortCartItemsByChanges (lc);
                    ParseSuccessItems (cc, res);
                    ParseOtherCommonCart (cc, res, out requestInfo);
                } catch (Exception e) {
                    Logging.Error (e.Message);
                    args.Error = new CallError (CallError.ErrorTypes.Parse, 2, args.Url, e.Message);
                    lc = null;
                }
            }
            return new LiveCartCheckoutCompletedEventArgs (lc, cc, result, args.Error) { Request = requestInfo, SpecialMessage = specialMessage };
        }

        /// <summary>
        /// The CommonChanges attribute is optional; when it is absent the result is an empty map.
        /// If conversion fails partway, the entries read so far are still returned, together with
        /// the parse error. That failure is also passed to CallError.ProcessNotification.
        /// </summary>
        private CartItemSymbolsEventArgs ParseCartItemSymbs (ApiCallCompletedEventArgs args) {
            Dictionary<string, string> symbs = new Dictionary<string, string> ();
            if (args.Error == null) {
                try {
                    if (BaseParser.HasOptionalAttribute (args.Reply, CMD_ATTR_LiveScores.CommonChanges, typeof (Dictionary<string, object>), TYPE_ERROR_MESSAGE)) {
                        foreach (KeyValuePair<string, object> kvp in (Dictionary<string, object>) args.Reply[CMD_ATTR_LiveScores.CommonChanges]) {
                            // Values are converted with Convert.ToString, so numbers from the
                            // reply arrive as their string form.
                            symbs.Add (kvp.Key, Convert.ToString (kvp.Value));
                        }
                    }
                } catch (Exception e) {
                    CallError.ProcessNotification (args.Url, e.Message);
                    Logging.Error (e.Message);
                    args.Error = new CallError (CallError.ErrorTypes.Parse, 2, args.Url, e.Message);
                }
            }
            return new CartItemSymbolsEventArgs (symbs, args.Error);
        }

        public static CommonCartItemSymbCompletedEventArgs ParseCommonCartItemSymbCompleted (ApiCallCompletedEventArgs args) {
            if (args.Error != null) return new CommonCartItemSymbCompletedEventArgs (null, args.Error);
            return new CommonCartItemSymbCompletedEventArgs (null, args.Error);
        }

        /// <summary>
        /// Only refreshes the shared CurrentCart through ParseHybridCart and returns it; no
        /// LiveCart is built for a list call.
        /// </summary>
        public static ListHybridCartItemsCompletedEventArgs ParseLiveCartListItemsCompleted (ApiCallCompletedEventArgs args) {
            HybridCart hc = null;
            if (args.Error == null) {
                try {
                    hc = ParseHybridCart (args);
                } catch (Exception e) {
                    Logging.Error (e.Message);
                    args.Error = new CallError (CallError.ErrorTypes.Parse, 2, args.Url, e.Message);
                }
            }
            return new ListHybridCartItemsCompletedEventArgs (hc, args.Error);
        }

        /// <summary>
        /// Sends the current shared cart along with the new line (event id, position, coefficient,
        /// linked value). The reply then becomes the new CurrentCart through ParseLiveCartAdd.
        /// </summary>
        public static async Task<LiveCartAddItemCompletedEventArgs> LiveCartAddItem (CancellationToken token, string accessToken, long id, long pos, decimal k, decimal? linkedValue, long isLive, string LangIso3) {
            var apiCallArgs = await _me.hybridCartSource.HybridCartAdd (token, accessToken, Core.BL.Managers.HybridCartManager.CurrentCart, id, pos, k, linkedValue, isLive, LangIso3);
            var args = _me.ParseLiveCartAdd (apiCallArgs);

            return args;
        }

        public static async Task<LiveCartMakeQuickBetCompletedEventArgs> LiveCartMakeQuickBet (CancellationToken token, string accessToken, long id, long pos, decimal coeff, decimal? linkedValue, decimal sum, string LangIso3, long? CheckoutType = null) {
            // A quick bet replaces the whole shared cart with a single live line carrying the
            // stake. Any lines added earlier are discarded before the request is sent.
            Core.BL.Managers.HybridCartManager.ClearCart ();
            Core.BL.Managers.HybridCartManager.CurrentCart.Items = new List<HybridCartItem> { new HybridCartItem { EventId = id, PosId = pos, IsLive = 1, Coefficient = coeff, LinkedValue = linkedValue, Sum = sum } };
            var apiCallArgs = await _me.hybridCartSource.HybridCartQuick (token, accessToken, Core.BL.Managers.HybridCartManager.CurrentCart, 1, LangIso3, CheckoutType);
            var args = _me.ParseLiveCartMakeQuickBet (apiCallArgs);

            return args;
        }

        /// <summary>
        /// BetType and Coefficient are always copied from the latest calculation. Sum and Bonus are
        /// copied only when positive, so a zero or negative latest value keeps the current one.
        /// </summary>
        private static void CalculateSums (SumCalculations latestCartCalc, SumCalculations currentCartCalc) {
            currentCartCalc.BetType = latestCartCalc.BetType;
            currentCartCalc.Coefficient = latestCartCalc.Coefficient;
            if (latestCartCalc.Sum > 0) currentCartCalc.Sum = latestCartCalc.Sum;
            if (latestCartCalc.Bonus > 0) currentCartCalc.Bonus = latestCartCalc.Bonus;
        }

        /// <summary>
        /// Sends the current shared cart so the server can return its up-to-date state, which
        /// replaces CurrentCart.
        /// </summary>
        public static async Task<ListHybridCartItemsCompletedEventArgs> LiveCartListItems (CancellationToken token, string accessToken, string LangIso3) {
            var apiCallArgs = await _me.hybridCartSource.HybridCartList (token, accessToken, Core.BL.Managers.HybridCartManager.CurrentCart, LangIso3);
            var args = ParseLiveCartListItemsCompleted (apiCallArgs);

            return args;
        }

        #region CLASSIC CART

        /// <summary>
        /// ParseCart runs before the timestamp and bonus are read, and Status is checked last. Any
        /// missing or mistyped attribute fails the whole parse and returns GeneralError with a null
        /// cart.
        /// </summary>
        private CartAddItemCompletedEventArgs ParseAdd (ApiCallCompletedEventArgs args) {
            CartAddItemCompletedEventArgs.ActionStatus result = CartAddItemCompletedEventArgs.ActionStatus.GeneralError;
            Cart cart = null;
            if (args.Error == null) {
                try {
                    cart = new Cart ();
                    ParseCart (args.Reply, cart);
                    ParseCurrentCartItem (args.Reply, cart);
                    BaseParser.CheckAttribute (args.Reply, CMD_ATTR_LiveScores.Status, typeof (long), TYPE_ERROR_MESSAGE);
                    result = (CartAddItemCompletedEventArgs.ActionStatus) (long) args.Reply[CMD_ATTR_LiveScores.Status];
                } catch (Exception e) {
                    Logging.Error (e.Message);
                    args.Error = new CallError (CallError.ErrorTypes.Parse, 2, args.Url, e.Message);
                    cart = null;
                }
            }
            return new CartAddItemCompletedEventArgs (cart, result, args.Error);
        }

        /// <summary>
        /// A successful clear is reported as a new empty Cart; on error the cart is null.
        /// </summary>
        private CartClearItemsCompletedEventArgs ParseClear (ApiCallCompletedEventArgs args) {
            Cart cart = null;
            if (args.Error == null) {
                cart = new Cart ();
            }
            return new CartClearItemsCompletedEventArgs (cart, args.Error);
        }

        private CartRemoveItemCompletedEventArgs ParseRemove (ApiCallCompletedEventArgs args) {
            Cart cart = null;
            if (args.Error == null) {
                try {
                    cart = new Cart ();
                    ParseCurrentCartItem (args.Reply, cart);
                    ParseCart (args.Reply, cart);
                } catch (Exception e) {
                    Logging.Error (e.Message);
                    args.Error = new CallError (CallError.ErrorTypes.Parse, 2, args.Url, e.Message);
                    cart = null;
                }
            }
            return new CartRemoveItemCompletedEventArgs (cart, args.Error);
        }

        private CartCheckoutCompletedEventArgs ParseCheckout (ApiCallCompletedEventArgs args) {
            return new CartCheckoutCompletedEventArgs (null, null, CartCheckoutCompletedEventArgs.ActionStatus.OK, null);
        }

        public static CartListItemsCompletedEventArgs ParseCartListItemsCompleted (ApiCallCompletedEventArgs args) {
            Cart cart = null;
            if (args.Error == null) {
                try {
                    cart = new Cart ();
                    BaseParser.CheckAttribute (args.Reply, CMD_ATTR_LiveScores.Status, typeof (long), TYPE_ERROR_MESSAGE);
                    ParseCurrentCartItem (args.Reply, cart);
                    ParseCart (args.Reply, cart);
                } catch (Exception e) {
                    Logging.Error (e.Message);
                    args.Error = new CallError (CallError.ErrorTypes.Parse, 2, args.Url, e.Message);
                    cart = null;
                }
            }
            return new CartListItemsCompletedEventArgs (cart, args.Error);
        }

        /// <summary>
        /// Passes canChangeAmount as true, unlike the other classic parsers, which use the default
        /// false.
        /// </summary>
        private CartCheckListCompletedEventArgs ParseCheckList (ApiCallCompletedEventArgs args) {
            Cart cart = null;
            if (args.Error == null) {
                try {
                    cart = new Cart ();
                    ParseCart (args.Reply, cart, true);
                    ParseCurrentCartItem (args.Reply, cart);
                } catch (Exception e) {
                    Logging.Error (e.Message);
                    args.Error = new CallError (CallError.ErrorTypes.Parse, 2, args.Url, e.Message);
                    cart = null;
                }
            }
            return new CartCheckListCompletedEventArgs (cart, args.Error);
        }

        /// <summary>
        /// CurrentValue is required and becomes the cart timestamp. Bonus is optional and sets the
        /// shared static BonusPercent, which is reset to 0 when it is absent, so each parsed reply
        /// overwrites the last value.
        /// </summary>
        private static void ParseCurrentCartItem (Dictionary<string, object> dict, Cart cart) {
            BaseParser.CheckAttribute (dict, CMD_ATTR_LiveScores.CurrentValue, typeof (long), TYPE_ERROR_MESSAGE);
            cart.TimeStamp = (long) dict[CMD_ATTR_LiveScores.CurrentValue];
            if (BaseParser.HasOptionalAttribute (dict, CMD_ATTR_LiveScores.Bonus, typeof (double), TYPE_ERROR_MESSAGE)) {
                CommonCart.BonusPercent = Convert.ToDecimal (dict[CMD_ATTR_LiveScores.Bonus]);
            } else {
                CommonCart.BonusPercent = 0;
            }
        }

        private static void ParseCart (object dict, Cart cart, bool canChangeAmount = false) {
        }

        /// <summary>
        /// Expects CheckoutStates to be a list of objects, each with a numeric Key and Status. The
        /// status number is turned into a CheckoutState through its string form. One malformed
        /// entry discards the whole result, which is then returned as null with a parse error.
        /// </summary>
        private GetCheckoutStatusCompletedEventArgs ParseCheckoutGetStatus (ApiCallCompletedEventArgs args) {
            GetCheckoutStatusCompletedEventArgs.CheckoutStates res = null;
            if (args.Error == null) {
                try {
                    res = new GetCheckoutStatusCompletedEventArgs.CheckoutStates ();
                    BaseParser.CheckAttribute (args.Reply, CMD_ATTR_LiveScores.CheckoutStates, typeof (List<object>), TYPE_ERROR_MESSAGE);
                    foreach (var o in (List<object>) args.Reply[CMD_ATTR_LiveScores.CheckoutStates]) {
                        Dictionary<string, object> valPair = (Dictionary<string, object>) o;
                        BaseParser.CheckAttribute (valPair, CMD_ATTR_LiveScores.Key, typeof (long), TYPE_ERROR_MESSAGE_CONTENT);
                        BaseParser.CheckAttribute (valPair, CMD_ATTR_LiveScores.Status, typeof (long), TYPE_ERROR_MESSAGE_CONTENT);
                        res.Add ((long) valPair[CMD_ATTR_LiveScores.Key], (Core.BL.CheckoutState) Enum.Parse (typeof (Core.BL.CheckoutState), Convert.ToString (valPair[CMD_ATTR_LiveScores.Status])));
                    }
                } catch (Exception e) {
                    Logging.Error (e.Message);
                    args.Error = new CallError (CallError.ErrorTypes.Parse, 2, args.Url, e.Message);
                    res = null;
                }
            }
            return new GetCheckoutStatusCompletedEventArgs (res, args.Error);
        }

        #endregion

        /// <summary>
        /// Uses the classic-cart source, not the hybrid one. isLiveCheckout and the request ids are
        /// passed through unchanged, and the reply is mapped to per-request states.
        /// </summary>
        public static async Task<GetCheckoutStatusCompletedEventArgs> GetCheckoutStatus (CancellationToken token, string accessToken, bool isLiveCheckout, long[] idReq, string LangIso3) {
            var apiCallArgs = await _me.cartSource.GetCheckoutStatus (token, accessToken, isLiveCheckout, idReq, LangIso3);
            var args = _me.ParseCheckoutGetStatus (apiCallArgs);

            return args;
        }
    }
}
