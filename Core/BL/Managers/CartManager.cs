/*
 * Keeps the shared live and regular carts and folds server-returned carts into them: items are
 * matched by event and position, matching fields are copied onto the existing objects, items and
 * systems are added or dropped, and system coefficients are recomputed through CoeffCalculator.
 * Two settings decide whether the shared cart is merged in place or replaced by the new one. When
 * MinimizedModeEnabled is off the live cart is replaced, and when TiledModeEnabled is off the
 * regular cart is replaced. ApplyChangesToTheCart refreshes coefficients from sport line data, and
 * the hybrid cart calls check section access and authorization before storing the data-layer reply
 * in HybridCartManager.CurrentCart. CreateCheckoutTask polls GetCheckoutStatus after a checkout
 * and reports each step through an IProgress or the CheckoutCompleted event.
 */
using Core.BL.HybridCart;
using Core.DAL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Core.BL.Managers
{
    public static class CartManager
    {
        /// <summary>
        /// Upper bound on status polls in CreateCheckoutTask. With the delay below between polls, a
        /// checkout that stays pending is given up after about thirty seconds plus the time the
        /// requests themselves take.
        /// </summary>
        private const long CheckStatusAttempts = 30;
        /// <summary>
        /// Milliseconds to wait between status polls. The wait is passed the cancellation token, so
        /// cancelling ends it at once instead of letting the full second run out.
        /// </summary>
        private const int CheckStatusDelay = 1000;

        /// <summary>
        /// Starts with a no-op handler so CreateCheckoutTask can raise it without a null check when
        /// nobody has subscribed.
        /// </summary>
        public static event CheckoutCompletedHandler CheckoutCompleted = new CheckoutCompletedHandler((a, s) => { });

        /// <summary>
        /// The first argument is the checkout result. The second is the latest status poll and is
        /// null on the first report, which is sent before any polling.
        /// </summary>
        public delegate void CheckoutCompletedHandler(CommonCheckoutCompletedEventArgs a, GetCheckoutStatusCompletedEventArgs s);

        /// <summary>
        /// Three group-key sets used by Lookup_NumPer_And_Egual_Group. When a cart item's Group is
        /// in one of them, the coefficient search accepts any group in that set rather than only
        /// the item's own group.
        /// </summary>
        private static List<string> groupKeys1 = new List<string>() { "", "", "", "", "", "" };
        private static List<string> groupKeys2 = new List<string>() { "", "", "", "", "", "" };
        private static List<string> groupKeys3 = new List<string>() { "", "", "", "", "" };

        /// <summary>
        /// Shared carts. The merge methods compare an incoming cart with these using ==, and that
        /// result decides whether the cart is replaced wholesale or merged in place.
        /// </summary>
        public static LiveCart liveCart = new LiveCart();
        public static Cart cart = new Cart();

        /// <summary>
        /// Snapshots of Sum, Bonus and IsBonusEnabled, keyed the same way as the cart's Items and
        /// Systems. The Save methods fill them and the Restore methods read them back, so a Save
        /// must come before its Restore.
        /// </summary>
        private static Dictionary<string, ItemValues> dict_cart_items_oper = new Dictionary<string, ItemValues>();
        private static Dictionary<long, ItemValues> dict_cart_systems_oper = new Dictionary<long, ItemValues>();
        private static Dictionary<string, ItemValues> dict_live_cart_items_oper = new Dictionary<string, ItemValues>();
        private static Dictionary<long, ItemValues> dict_live_cart_systems_oper = new Dictionary<long, ItemValues>();

        /// <summary>
        /// Copies coefficient, symbol, linked-value, group, column and active data from NewCart
        /// onto the OldCart items that share EventId and Position. Reply items with no match are
        /// ignored, and old items missing from the reply are kept. In replacement mode the shared
        /// cart field is swapped instead and nothing is copied. MergeCartElements calls this after
        /// a checkout merge.
        /// </summary>
        public static void UpdateCartItemsAfterCheckout(CommonCart OldCart, CommonCart NewCart)
        {
            // The cast means NewCart must be a LiveCart or null, or an InvalidCastException is
            // thrown. The same holds for the Cart cast below. These checks come before the null
            // checks, so they act on whatever NewCart holds.
            if (!SettingsManager.IsSettingEnabled(LocalAreaQualityKey.MinimizedModeEnabled) && (OldCart == liveCart))
            {
                liveCart = (LiveCart)NewCart;
                return;
            }

            if (!SettingsManager.IsSettingEnabled(LocalAreaQualityKey.TiledModeEnabled) && (OldCart == cart))
            {
                cart = (Cart)NewCart;
                return;
            }

            if ((OldCart == null) || (NewCart == null))
                return;

            // An empty old cart has nothing to update, so the method returns before any matching.
            if (OldCart.Items.Count <= 0)
                return;

            foreach (var newCartItem in NewCart.Items.Values)
            {
                // Matching uses EventId and Position. If several old items match, only the first
                // one is updated.
                var oldCartItem = (OldCart.Items.Values.Where(t => (t.EventId == newCartItem.EventId) && (t.Position == newCartItem.Position)).FirstOrDefault());

                if (oldCartItem == null)
                    continue;

                // An old item modified later than the reply copy keeps its own values, so a newer
                // local change is not overwritten by older server data.
                if (oldCartItem.ModifyDate > newCartItem.ModifyDate)
                    continue;

                oldCartItem.CoefficientValue = newCartItem.CoefficientValue;
                oldCartItem.Symbol = newCartItem.Symbol;
                oldCartItem.LinkedValue2 = newCartItem.LinkedValue2;
                oldCartItem.ModifyDate = newCartItem.ModifyDate;
                oldCartItem.Group = newCartItem.Group;
                oldCartItem.LinkedValue1 = newCartItem.LinkedValue1;
                oldCartItem.LinkedValue = newCartItem.LinkedValue;
                oldCartItem.ColName = newCartItem.ColName;
                oldCartItem.IsActive = newCartItem.IsActive;
            }
        }

        /// <summary>
        /// Reconciles one item just added for EventId and Possition, where CoeffValue and
        /// LinkedValue are what the caller chose. In merge mode the reply item is stamped first.
        /// Then, when both carts hold the item, the reply's values are copied onto the old item and
        /// the change direction is recorded. FirstCoefficientValue acts as the baseline that later
        /// coefficient changes are measured against.
        /// </summary>
        public static void MergeAddCartItem(CommonCart OldCart, CommonCart NewCart, long EventId, long Possition, decimal CoeffValue, decimal? LinkedValue)
        {
            // This block runs only in merge mode for the shared cart. If the reply item's linked
            // value still equals the chosen one, the reply item takes the chosen coefficient as
            // its baseline. If the linked value differs, the item is marked Down and its baseline
            // is left as it is.
            if ((SettingsManager.IsSettingEnabled(LocalAreaQualityKey.MinimizedModeEnabled) && (OldCart == liveCart)) ||
                (SettingsManager.IsSettingEnabled(LocalAreaQualityKey.TiledModeEnabled) && (OldCart == cart)))
            {
                if ((NewCart != null) && (NewCart.Items.Count > 0))
                {
                    var item = NewCart.Items.Values.Where(t => (t.EventId == EventId) && (t.Position == Possition)).FirstOrDefault();

                    if (item != null)
                    {
                        if (item.LinkedValue == LinkedValue)
                            item.FirstCoefficientValue = CoeffValue;

                        item.SymbolChange = ((item.LinkedValue != LinkedValue) ? ChangeDirection.Down : ChangeDirection.None);
                    }
                }
            }

            // Everything below needs both carts. A null cart at this point ends the merge, after
            // the stamping above.
            if ((OldCart == null) || (NewCart == null))
                return;

            // A zero or negative EventId or Possition, or an empty reply, skips the merge
            // entirely.
            if ((NewCart.Items.Count > 0) && (EventId > (long)0) && (Possition > (long)0))
            {
                var oldCartItem = (OldCart.Items.Values.Where(t => (t.EventId == EventId) && (t.Position == Possition)).FirstOrDefault());
                var newCartItem = (NewCart.Items.Values.Where(t => (t.EventId == EventId) && (t.Position == Possition)).FirstOrDefault());

                // The old cart lacks the item when it is a fresh add. In that case only the reply
                // item is stamped: its baseline becomes CoeffValue, and it is marked Up if the
                // server's linked value differs from the chosen one.
                if ((oldCartItem == null) || (newCartItem == null))
                {
                    if (newCartItem != null)
                    {
                        newCartItem.FirstCoefficientValue = CoeffValue;
                        newCartItem.SymbolChange = ((newCartItem.LinkedValue != LinkedValue) ? ChangeDirection.Up : ChangeDirection.None);
                    }

                    return;
                }

                oldCartItem.CoefficientValue = newCartItem.CoefficientValue;
                oldCartItem.FirstCoefficientValue = CoeffValue;
                oldCartItem.Symbol = newCartItem.Symbol;
                oldCartItem.SymbolChange = ((newCartItem.LinkedValue != LinkedValue) ? ChangeDirection.Up : ChangeDirection.None);

                // When the linked value is unchanged, the baseline is reset to the server's
                // current coefficient. The CoeffValue written just above therefore survives only
                // when the linked value changed. For example, with CoeffValue 1.85, a server
                // coefficient of 1.90 and the same linked value, FirstCoefficientValue ends as
                // 1.90 with SymbolChange None.
                if (oldCartItem.SymbolChange == ChangeDirection.None)
                    oldCartItem.FirstCoefficientValue = newCartItem.CoefficientValue;

                oldCartItem.Group = newCartItem.Group;
                oldCartItem.ColName = newCartItem.ColName;
                oldCartItem.IsActive = newCartItem.IsActive;
                oldCartItem.LinkedValue1 = newCartItem.LinkedValue1;
                oldCartItem.LinkedValue = newCartItem.LinkedValue;
                oldCartItem.LinkedValue2 = newCartItem.LinkedValue2;
            }
        }

        /// <summary>
        /// Makes OldCart mirror NewCart while keeping the existing item objects. Items are matched
        /// by ParentEventId and Position. Items missing from the reply are removed, matching items
        /// take descriptive fields when the reply is not older, and new items are appended. Systems
        /// are then synchronised by Id and their coefficients recomputed from the items. Finally
        /// the timestamp is copied and Items is rebuilt. In replacement mode the shared field is
        /// swapped and none of this runs.
        /// </summary>
        public static void MergeCartElements(CommonCart OldCart, CommonCart NewCart, bool IsCheckout = false)
        {
            if (!SettingsManager.IsSettingEnabled(LocalAreaQualityKey.MinimizedModeEnabled) && (OldCart == liveCart))
            {
                liveCart = (LiveCart)NewCart;
                return;
            }

            if (!SettingsManager.IsSettingEnabled(LocalAreaQualityKey.TiledModeEnabled) && (OldCart == cart))
            {
                cart = (Cart)NewCart;
                return;
            }

            // Both lists are built with ToList before any change, so removals and additions cannot
            // affect which items count as new or missing. Each side scans the other, so the cost
            // grows with the product of the two item counts.
            var newItemsToAdd = NewCart.Items.Values.Where(t => OldCart.Items.Values.Where(
                                                     f => (f.ParentEventId == t.ParentEventId) && (f.Position == t.Position)).FirstOrDefault() == null).ToList();

            var itemsToRemove = OldCart.Items.Values.Where(t => NewCart.Items.Values.Where(
                                 f => (f.ParentEventId == t.ParentEventId) && (f.Position == t.Position)).FirstOrDefault() == null).Select(a => a.Id).ToList();

            // Removal goes by each item's Id, which is also the key used when items are added.
            foreach (var id in itemsToRemove)
                OldCart.Items.Remove(id);

            foreach (var oldCartItem in OldCart.Items.Values)
            {
                var newCartItem = (NewCart.Items.Values.Where(t => (t.ParentEventId == oldCartItem.ParentEventId) && (t.Position == oldCartItem.Position)).FirstOrDefault());

                if (newCartItem == null)
                    continue;

                if (oldCartItem.ModifyDate > newCartItem.ModifyDate)
                    continue;

                // Only identity and descriptive fields are copied here. Coefficients and symbols
                // are updated only through UpdateCartItemsAfterCheckout on checkout, and that
                // method matches by EventId rather than ParentEventId.
                oldCartItem.Id = newCartItem.Id;
                oldCartItem.Name = newCartItem.Name;
                oldCartItem.ChampId = newCartItem.ChampId;
                oldCartItem.ChampName = newCartItem.ChampName;
                oldCartItem.BeginDate = newCartItem.BeginDate;
                oldCartItem.CheckoutError = newCartItem.CheckoutError;
                oldCartItem.IsActive = newCartItem.IsActive;
                oldCartItem.ModifyDate = newCartItem.ModifyDate;
                oldCartItem.MaximumBet = newCartItem.MaximumBet;
            }

            // ContainsKey keeps a duplicate Add from throwing if a reply item's Id is already a
            // key.
            foreach (var newCartItem in newItemsToAdd)
                if (OldCart.Items.ContainsKey(newCartItem.Id) == false)
                    OldCart.Items.Add(newCartItem.Id, newCartItem);

            // OldCart has already passed the same mode checks, so UpdateCartItemsAfterCheckout
            // takes its merge path and does not replace the shared cart.
            if (IsCheckout)
                UpdateCartItemsAfterCheckout(OldCart, NewCart);

            var newSystemsToAdd = NewCart.Systems.Values.Where(t => OldCart.Systems.Values.Where(
                                                     f => f.Id == t.Id).FirstOrDefault() == null).ToList();

            // Systems missing from the reply are always dropped from a live cart. For a regular
            // cart they are dropped only outside checkout, so a regular cart keeps its systems
            // through a checkout reply.
            if ((OldCart is LiveCart) || !IsCheckout)
            {
                var systemsToRemove = OldCart.Systems.Values.Where(t => NewCart.Systems.Values.Where(
                                     f => f.Id == t.Id).FirstOrDefault() == null).Select(a => a.Id).ToList();

                foreach (var id in systemsToRemove)
                    OldCart.Systems.Remove(id);
            }

            // Each remaining system takes MaximumBet from its reply copy, if there is one, and
            // both coefficients are recomputed over all current items. The baseline uses
            // FirstCoefficientValue and the overall value uses CoefficientValue. Systems appended
            // below are not recomputed and keep the values the server sent.
            foreach (var oldSystemItem in OldCart.Systems.Values)
            {
                var newSystemItem = (NewCart.Systems.Values.Where(t => t.Id == oldSystemItem.Id).FirstOrDefault());

                if (newSystemItem != null)
                    oldSystemItem.MaximumBet = newSystemItem.MaximumBet;

                // A system with Id 2 is computed with CalculateExpressCoeff and the live flag.
                // Every other system uses CalculateSystemCoeff with its ExpressSize and
                // VariantsCount.
                if (oldSystemItem.Id == 2)
                {
                    oldSystemItem.FirstCoefficientValue =
                        Convert.ToDecimal(CoeffCalculator.CalculateExpressCoeff(
                            OldCart.Items.Values.Select(a => a.FirstCoefficientValue), (OldCart is LiveCart)));

                    oldSystemItem.OverallCoefficientValue =
                        Convert.ToDecimal(CoeffCalculator.CalculateExpressCoeff(
                            OldCart.Items.Values.Select(a => a.CoefficientValue), (OldCart is LiveCart)));
                }
                else
                {
                    oldSystemItem.FirstCoefficientValue =
                        Convert.ToDecimal(CoeffCalculator.CalculateSystemCoeff(
                            (long)oldSystemItem.ExpressSize, (long)oldSystemItem.VariantsCount, OldCart.Items.Values.Select(a => a.FirstCoefficientValue)));

                    oldSystemItem.OverallCoefficientValue =
                        Convert.ToDecimal(CoeffCalculator.CalculateSystemCoeff(
                            (long)oldSystemItem.ExpressSize, (long)oldSystemItem.VariantsCount, OldCart.Items.Values.Select(a => a.CoefficientValue)));
                }
            }

            foreach (var newSystemItem in newSystemsToAdd)
                if (OldCart.Systems.ContainsKey(newSystemItem.Id) == false)
                    OldCart.Systems.Add(newSystemItem.Id, newSystemItem);

            // The reply timestamp is taken only after every merge step has finished.
            OldCart.TimeStamp = NewCart.TimeStamp;

            // The rebuild re-keys items whose Id was overwritten from the reply above, because
            // their old dictionary keys still hold the previous ids. It also orders items by
            // descending Id. For example, an item stored under key 10 whose Id became 15 is stored
            // under 15 afterwards. Duplicate Ids would make ToDictionary throw.
            OldCart.Items = OldCart.Items.Values.OrderByDescending(a => a.Id).ToDictionary(a => a.Id, a => a);
        }

        /// <summary>
        /// Sets a live cart item's BettingStatus from its event: Ended when there is no event,
        /// Suspended when the event is not Active, and Ok otherwise. IsActive follows Exists only
        /// in the Ok case. Regular cart items and carts in replacement mode are left untouched.
        /// </summary>
        public static void UpdateCartItemBettingStatusByEvent(SportEvent Event, CommonCartItem CartItem, bool Exists, CommonCart CurrentCart)
        {
            if (!SettingsManager.IsSettingEnabled(LocalAreaQualityKey.MinimizedModeEnabled) && (CurrentCart == liveCart))
                return;

            if (!SettingsManager.IsSettingEnabled(LocalAreaQualityKey.TiledModeEnabled) && (CurrentCart == cart))
                return;

            var liveCartItem = CartItem as LiveCart.CartItem;

            if (liveCartItem == null)
                return;

            if (Event == null)
            {
                liveCartItem.BettingStatus = LiveCart.CartItem.EventBettingStatus.Ended;
                return;
            }

            if (Event.BettingStatus != SportEvent.EventBettingStatus.Active)
            {
                liveCartItem.BettingStatus = LiveCart.CartItem.EventBettingStatus.Suspended;
                return;
            }

            liveCartItem.BettingStatus = LiveCart.CartItem.EventBettingStatus.Ok;

            liveCartItem.IsActive = Exists;
        }

        /// <summary>
        /// Returns the first coefficient whose linked value equals linkedValue exactly and which
        /// belongs to the item's event (four parents up), column and NumPer (two parents up). When
        /// groupKeys is given, the coefficient's group must be in that set; otherwise it must equal
        /// the item's Group. The template test depends on whether the item's EventId differs from
        /// its ParentEventId. If it differs, the item's IdTemplate is compared with the Id three
        /// parents up; if not, with the IdTemplate two parents up. Returns null when nothing
        /// matches.
        /// </summary>
        private static BetCoefficient Lookup_NumPer_And_Way_Than_Way(CommonCartItem cartItem, List<BetCoefficient> coefficients, decimal? linkedValue, List<string> groupKeys)
        {
            if (groupKeys != null)
                return (coefficients.Where(t => (t.Parent.Parent.Parent.Parent.Id == cartItem.ParentEventId) &&
                          (t.ColName == cartItem.ColName) &&
                          (t.LinkedValue == linkedValue) &&
                          (groupKeys.Contains(t.Parent.Key)) &&
                          (t.Parent.Parent.NumPer == cartItem.NumPer) &&
                          ((cartItem.EventId != cartItem.ParentEventId) ? (cartItem.IdTemplate == t.Parent.Parent.Parent.Id) : (cartItem.IdTemplate == t.Parent.Parent.IdTemplate))).FirstOrDefault());

            return (coefficients.Where(t => (t.Parent.Parent.Parent.Parent.Id == cartItem.ParentEventId) &&
                      (t.Parent.Key == cartItem.Group) &&
                      (t.ColName == cartItem.ColName) &&
                      (t.LinkedValue == linkedValue) &&
                      (t.Parent.Parent.NumPer == cartItem.NumPer) &&
                      ((cartItem.EventId != cartItem.ParentEventId) ? (cartItem.IdTemplate == t.Parent.Parent.Parent.Id) : (cartItem.IdTemplate == t.Parent.Parent.IdTemplate))).FirstOrDefault());
        }

        /// <summary>
        /// Finds the coefficient a cart item now refers to, trying narrower matches first. With a
        /// non-null LinkedValue it first searches for FirstLinkedValue, if that differs, and then
        /// for LinkedValue. Only then does it drop the linked-value condition. For example, with
        /// FirstLinkedValue 2.0 and LinkedValue 2.5 it tries 2.0, then 2.5, then any linked value
        /// in the same event, group, column, NumPer and template.
        /// </summary>
        private static BetCoefficient Lookup_NumPer_And_Egual_Group(CommonCartItem cartItem, List<BetCoefficient> coefficients)
        {
            List<string> groupKeys = null;

            // The shared group sets are used only when both Group and ColName are non-empty. The
            // first set that contains the item's Group is chosen.
            if (!string.IsNullOrEmpty(cartItem.Group) && !string.IsNullOrEmpty(cartItem.ColName))
            {
                if (groupKeys1.Contains(cartItem.Group))
                    groupKeys = groupKeys1;
                else if (groupKeys2.Contains(cartItem.Group))
                    groupKeys = groupKeys2;
                else if (groupKeys3.Contains(cartItem.Group))
                    groupKeys = groupKeys3;
            }

            BetCoefficient rezult = null;

            // Items with a null LinkedValue skip the exact-value searches and go straight to the
            // broader search.
            if (cartItem.LinkedValue != null)
            {
                if (cartItem.FirstLinkedValue != cartItem.LinkedValue)
                    rezult = Lookup_NumPer_And_Way_Than_Way(cartItem, coefficients, cartItem.FirstLinkedValue, groupKeys);

                if (rezult == null)
                    rezult = Lookup_NumPer_And_Way_Than_Way(cartItem, coefficients, cartItem.LinkedValue, groupKeys);
            }

            if (rezult == null)
            {
                List<BetCoefficient> list_y = ((groupKeys != null) ?
                    (coefficients.Where(t => (t.Parent.Parent.Parent.Parent.Id == cartItem.ParentEventId) &&
                      (groupKeys.Contains(t.Parent.Key)) &&
                      (t.ColName == cartItem.ColName) &&
                      (t.Parent.Parent.NumPer == cartItem.NumPer) &&
                      ((cartItem.EventId != cartItem.ParentEventId) ? (cartItem.IdTemplate == t.Parent.Parent.Parent.Id) : (cartItem.IdTemplate == t.Parent.Parent.IdTemplate))).ToList()) :

                    (coefficients.Where(t => (t.Parent.Parent.Parent.Parent.Id == cartItem.ParentEventId) &&
                      (t.Parent.Key == cartItem.Group) &&
                      (t.ColName == cartItem.ColName) &&
                      (t.Parent.Parent.NumPer == cartItem.NumPer) &&
                      ((cartItem.EventId != cartItem.ParentEventId) ? (cartItem.IdTemplate == t.Parent.Parent.Parent.Id) : (cartItem.IdTemplate == t.Parent.Parent.IdTemplate))).ToList()));

                if ((list_y != null) && (list_y.Count > 0))
                {
                    // Position breaks ties only when there are several candidates. A single
                    // candidate is returned even if its position differs, and without a position
                    // match the first candidate is used.
                    if (list_y.Count > 1)
                        rezult = list_y.Where(t => (t.Position == cartItem.Position)).FirstOrDefault();

                    if (rezult == null)
                        rezult = list_y.FirstOrDefault();
                }
            }

            return rezult;
        }

        /// <summary>
        /// Snapshots Sum, Bonus and IsBonusEnabled for every item and system of the shared regular
        /// cart. Clearing first drops keys from an earlier snapshot and keeps Add from throwing on
        /// a repeated key.
        /// </summary>
        private static void SaveCartValues()
        {
            dict_cart_items_oper.Clear();
            dict_cart_systems_oper.Clear();

            foreach (var item in cart.Items)
                dict_cart_items_oper.Add(item.Key, new ItemValues(item.Value.Sum, item.Value.Bonus, item.Value.IsBonusEnabled));

            foreach (var systemItem in cart.Systems)
                dict_cart_systems_oper.Add(systemItem.Key, new ItemValues(systemItem.Value.Sum, systemItem.Value.Bonus, systemItem.Value.IsBonusEnabled));
        }

        /// <summary>
        /// Writes the snapshot back onto regular cart items and systems whose keys are still
        /// present. Items added since the snapshot keep their current values, and the snapshot
        /// stays in place after restoring.
        /// </summary>
        private static void RestoreCartValues()
        {
            foreach (var item in cart.Items)
            {
                if (dict_cart_items_oper.ContainsKey(item.Key))
                {
                    item.Value.Bonus = dict_cart_items_oper[item.Key].Bonus;
                    item.Value.Sum = dict_cart_items_oper[item.Key].Sum;
                    item.Value.IsBonusEnabled = dict_cart_items_oper[item.Key].IsBonusEnabled;
                }
            }

            foreach (var systemItem in cart.Systems)
            {
                if (dict_cart_systems_oper.ContainsKey(systemItem.Key))
                {
                    systemItem.Value.Bonus = dict_cart_systems_oper[systemItem.Key].Bonus;
                    systemItem.Value.Sum = dict_cart_systems_oper[systemItem.Key].Sum;
                    systemItem.Value.IsBonusEnabled = dict_cart_systems_oper[systemItem.Key].IsBonusEnabled;
                }
            }
        }

        /// <summary>
        /// Same snapshot as SaveCartValues, taken from the shared live cart into its own
        /// dictionaries, so the two carts' snapshots never overwrite each other.
        /// </summary>
        private static void SaveLiveCartValues()
        {
            dict_live_cart_items_oper.Clear();
            dict_live_cart_systems_oper.Clear();

            foreach (var item in liveCart.Items)
                dict_live_cart_items_oper.Add(item.Key, new ItemValues(item.Value.Sum, item.Value.Bonus, item.Value.IsBonusEnabled));

            foreach (var systemItem in liveCart.Systems)
                dict_live_cart_systems_oper.Add(systemItem.Key, new ItemValues(systemItem.Value.Sum, systemItem.Value.Bonus, systemItem.Value.IsBonusEnabled));
        }

        /// <summary>
        /// Writes the live cart snapshot back by key. Entries missing on either side are skipped.
        /// </summary>
        private static void RestoreLiveCartValues()
        {
            foreach (var item in liveCart.Items)
            {
                if (dict_live_cart_items_oper.ContainsKey(item.Key))
                {
                    item.Value.Bonus = dict_live_cart_items_oper[item.Key].Bonus;
                    item.Value.Sum = dict_live_cart_items_oper[item.Key].Sum;
                    item.Value.IsBonusEnabled = dict_live_cart_items_oper[item.Key].IsBonusEnabled;
                }
            }

            foreach (var systemItem in liveCart.Systems)
            {
                if (dict_live_cart_systems_oper.ContainsKey(systemItem.Key))
                {
                    systemItem.Value.Bonus = dict_live_cart_systems_oper[systemItem.Key].Bonus;
                    systemItem.Value.Sum = dict_live_cart_systems_oper[systemItem.Key].Sum;
                    systemItem.Value.IsBonusEnabled = dict_live_cart_systems_oper[systemItem.Key].IsBonusEnabled;
                }
            }
        }

        /// <summary>
        /// One report of checkout progress. CheckoutStatus is null on the first report and holds
        /// the latest poll on each report after that.
        /// </summary>
        [Serializable]
        public class CheckoutProgress
        {
            public readonly CommonCheckoutCompletedEventArgs InitialStageStatus;
            public readonly GetCheckoutStatusCompletedEventArgs CheckoutStatus;

            public CheckoutProgress(CommonCheckoutCompletedEventArgs initialStageStatus, GetCheckoutStatusCompletedEventArgs checkoutStatus)
            {
                InitialStageStatus = initialStageStatus;
                CheckoutStatus = checkoutStatus;
            }
        }

        /// <summary>
        /// Result of adding an item to the live cart: the returned cart, a status code and the base
        /// call error.
        /// </summary>
        public class LiveCartAddItemCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public enum ActionStatus
            {
                GeneralError = -1,
                OK = 0,
                BettingIsSuspended = 1,
                BetIsCancelled = 2,
                BetIsReplaced = 3,
                OnlyOrdinarIsAllowed = 4,
                OnlyOrdinarIsAllowed2 = 5
            }

            public LiveCart Cart;
            public ActionStatus Status;

            public LiveCartAddItemCompletedEventArgs(LiveCart cart, ActionStatus status, Core.DL.CallError error) : base(error)
            {
                Cart = cart;
                Status = status;
            }
        }

        /// <summary>
        /// Result of clearing the live cart, with the cart returned by the call.
        /// </summary>
        public class LiveCartClearItemsCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public LiveCart Reply;

            public LiveCartClearItemsCompletedEventArgs(LiveCart cart, Core.DL.CallError error) : base(error)
            {
                Reply = cart;
            }
        }

        /// <summary>
        /// Result of removing an item from the live cart, with the cart returned by the call.
        /// </summary>
        public class LiveCartRemoveItemCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public LiveCart Reply;

            public LiveCartRemoveItemCompletedEventArgs(LiveCart cart, Core.DL.CallError error) : base(error)
            {
                Reply = cart;
            }
        }

        /// <summary>
        /// Result carrying a string-to-string map of symbol elements alongside the call error.
        /// </summary>
        public class CartItemSymbolsEventArgs : BaseApiCallCompletedEventArgs
        {
            private Dictionary<string, string> _SymbolElements;
            public Dictionary<string, string> SymbolElements
            {
                get
                {
                    return _SymbolElements;
                }
                set
                {
                    _SymbolElements = value;
                }
            }

            public CartItemSymbolsEventArgs(Dictionary<string, string> SymbolElements, Core.DL.CallError error) : base(error)
            {
                this.SymbolElements = SymbolElements;
            }
        }

        /// <summary>
        /// Live cart checkout result. The successCart argument goes to the inherited SuccessCart,
        /// which CreateCheckoutTask polls, while Cart holds the returned live cart.
        /// </summary>
        [Serializable]
        public class LiveCartCheckoutCompletedEventArgs : CommonCheckoutCompletedEventArgs
        {
            public enum ActionStatus
            {
                ParamsError = -2,
                GeneralError = -1,
                OK = 0,
                NoSum = 1,
                BalanceExeeded = 2,
                SumUnderflow = 3,
                LineChanges = 4,
                LineChanges2 = 5,
                SumOverflow = 6,
                SumOverflow2 = 7,
                OrdinarOnly = 8,
                BetIsNotAllowedDueToPassportInfo = 9,
                BetActionsIsUnavailable = 10,
                TimestampMismatch = 11,
                TimestampMismatch2 = 12,
                CartIsOutdated = 13,
                NotEnoughtBunuses = 22,
                BetsAreUnawailable = 24
            }

            public enum CartItemStatus
            {
                OK = 0,
                NoSum = 1,
                BalanceExeeded = 2,
                SumUnderflow = 3,
                LineChanges = 4,
                LineChanges2 = 5,
                SumOverflow = 6,
                SumOverflow2 = 7,
                OrdinarOnly = 8,
                BetIsNotAllowedDueToPassportInfo = 9,
                BetActionsIsUnavailable = 10
            }

            public LiveCart Cart;
            public ActionStatus Status;

            public LiveCartCheckoutCompletedEventArgs(LiveCart cart, CommonCart successCart, ActionStatus status, Core.DL.CallError error) : base(successCart, error)
            {
                Cart = cart;
                Status = status;
            }
        }

        /// <summary>
        /// Quick bet result. The live cart passed in becomes the inherited SuccessCart and is not
        /// kept in a separate field, while HybridCart holds the hybrid cart.
        /// </summary>
        [Serializable]
        public class LiveCartMakeQuickBetCompletedEventArgs : CommonCheckoutCompletedEventArgs
        {
            public enum ActionStatus
            {
                ParamsError = -2,
                GeneralError = -1,
                OK = 0,
                NoSum = 1,
                BalanceExeeded = 2,
                SumUnderflow = 3,
                LineChanges = 4,
                LineChanges2 = 5,
                SumOverflow = 6,
                SumOverflow2 = 7,
                OrdinarOnly = 8,
                BetIsNotAllowedDueToPassportInfo = 9,
                BetActionsIsUnavailable = 10,
                BettingIsSuspended = 11,
                BetIsCancelled = 12,
                BetIsReplaced = 13,
                OnlyOrdinarIsAllowed = 14,
                OnlyOrdinarIsAllowed2 = 15,
                BetsAreUnawailable = 24
            }

            public enum CartItemStatus
            {
                OK = 0,
                NoSum = 1,
                BalanceExeeded = 2,
                SumUnderflow = 3,
                LineChanges = 4,
                LineChanges2 = 5,
                SumOverflow = 6,
                SumOverflow2 = 7,
                OrdinarOnly = 8,
                BetIsNotAllowedDueToPassportInfo = 9,
                BetActionsIsUnavailable = 10
            }

            public Core.BL.HybridCart.HybridCart HybridCart;
            public ActionStatus Status;

            public LiveCartMakeQuickBetCompletedEventArgs(LiveCart cart, Core.BL.HybridCart.HybridCart hybridCart, ActionStatus status, Core.DL.CallError error) : base(cart, error)
            {
                Status = status;
                HybridCart = hybridCart;
            }
        }

        /// <summary>
        /// Result of listing the hybrid cart, with the cart returned by the call.
        /// </summary>
        public class ListHybridCartItemsCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public HybridCart.HybridCart Reply;

            public ListHybridCartItemsCompletedEventArgs(HybridCart.HybridCart cart, Core.DL.CallError error) : base(error)
            {
                Reply = cart;
            }
        }

        /// <summary>
        /// Result carrying a single symbol string alongside the call error.
        /// </summary>
        public class CommonCartItemSymbCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public string Symb;

            public CommonCartItemSymbCompletedEventArgs(string Symb, Core.DL.CallError error) : base(error)
            {
                this.Symb = Symb;
            }
        }

        /// <summary>
        /// Result of adding an item to the regular cart: the returned cart and a status code.
        /// </summary>
        public class CartAddItemCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public enum ActionStatus
            {
                GeneralError = -1,
                OK = 0,
                EventHasBegan = 1,
                EventIsInCartAlready = 2,
                EventIsInCartAlready2 = 3,
                OdinarsOnly = 4,
                NotFoundData = 10
            }

            public Cart Reply;
            public ActionStatus Status;

            public CartAddItemCompletedEventArgs(Cart reply, ActionStatus status, Core.DL.CallError error) : base(error)
            {
                Reply = reply;
                Status = status;
            }
        }

        /// <summary>
        /// Result of clearing the regular cart, with the cart returned by the call.
        /// </summary>
        public class CartClearItemsCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public Cart Reply;

            public CartClearItemsCompletedEventArgs(Cart reply, Core.DL.CallError error) : base(error)
            {
                Reply = reply;
            }
        }

        /// <summary>
        /// Result of removing an item from the regular cart, with the cart returned by the call.
        /// </summary>
        public class CartRemoveItemCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public Cart Reply;

            public CartRemoveItemCompletedEventArgs(Cart reply, Core.DL.CallError error) : base(error)
            {
                Reply = reply;
            }
        }

        /// <summary>
        /// Base for every checkout result. CreateCheckoutTask reads the RequestInfo ids on
        /// SuccessCart's items and systems to poll their status, and it writes Error when polling
        /// fails or times out.
        /// </summary>
        [Serializable]
        public class CommonCheckoutCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            /// <summary>
            /// Dictionary implements ISerializable, so a serializable subclass needs the
            /// (SerializationInfo, StreamingContext) constructor to be deserialized.
            /// </summary>
            [Serializable]
            public class RequestInfo : Dictionary<string, long>
            {
                public RequestInfo() { }
                public RequestInfo(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
            }

            public RequestInfo Request;
            public CommonCart SuccessCart;
            public string SpecialMessage { get; set; }

            public CommonCheckoutCompletedEventArgs(CommonCart successCart, Core.DL.CallError error) : base(error)
            {
                SuccessCart = successCart;
            }
        }

        /// <summary>
        /// Regular cart checkout result. Its SuccessCart field hides the inherited one, so the
        /// constructor assigns both, and code reading through either type sees the same cart.
        /// </summary>
        [Serializable]
        public class CartCheckoutCompletedEventArgs : CommonCheckoutCompletedEventArgs
        {
            public enum ActionStatus
            {
                GeneralError = -1,
                OK = 0,
                EmptyCart = 1,
                AccountIsBlocked = 2,
                BetFromAccountIsImpossible = 3,
                BalanceExeeded = 4,
                OnlyOrdinarExpressOrSystem = 5,
                LineChanged = 6,
                EmptyCart2 = 7,
                SystemSummOverflow = 8,
                SummOverflow = 9,
                HasOnlyOrdinarEvent = 10,
                NotMoreMaxVip = 11,
                IncorrectSystem = 12,
                BetActionsIsUnavailable = 13,
                HasOnlyOrdinarSimp = 14,
                HasDependentEvents = 15,
                TimestampMismatch = 16,
                CartIsOutdated = 17,
                BetIsNotAllowedDueToPassportInfo = 18,
                NotEnoughtBunuses = 21,
                BetsAreUnawailable = 23
            }

            public enum CartSystemStatus
            {
                OK = 0,
                SumUnderflow = 1,
                SumOverflow = 2,
                GeneralError = 3,
                IncorrectSystemVariant = 5,
                BettingIsSuspended = 6,
                WaitForPreviousReqCompletion = 17
            }

            public Cart cart;
            public CommonCart SuccessCart;
            public ActionStatus Status;

            public CartCheckoutCompletedEventArgs(Cart cart, CommonCart successCart, ActionStatus status, Core.DL.CallError error) : base(successCart, error)
            {
                this.cart = cart;
                SuccessCart = successCart;
                Status = status;
            }
        }

        /// <summary>
        /// Result of listing the regular cart, with the cart returned by the call.
        /// </summary>
        public class CartListItemsCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public Cart Reply;

            public CartListItemsCompletedEventArgs(Cart reply, Core.DL.CallError error) : base(error) { Reply = reply; }
        }

        /// <summary>
        /// Result of checking the regular cart, with the cart returned by the call.
        /// </summary>
        public class CartCheckListCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public Cart Reply;

            public CartCheckListCompletedEventArgs(Cart reply, Core.DL.CallError error) : base(error) { Reply = reply; }
        }

        /// <summary>
        /// Status poll result. Status maps each request id to its CheckoutState, and
        /// CreateCheckoutTask applies those states to items and systems with the same RequestInfo.
        /// </summary>
        [Serializable]
        public class GetCheckoutStatusCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            /// <summary>
            /// Needs the serialization constructor for the same reason as RequestInfo.
            /// </summary>
            [Serializable]
            public class CheckoutStates : Dictionary<long, CheckoutState>
            {
                public CheckoutStates() { }
                public CheckoutStates(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
            }

            public CheckoutStates Status;

            public GetCheckoutStatusCompletedEventArgs(CheckoutStates status, Core.DL.CallError error) : base(error)
            {
                Status = status;
            }
        }

        /// <summary>
        /// The values are powers of two, so they can be combined. For example, AgreeCoeffChanges |
        /// AgreeSymbolChanges is 5.
        /// </summary>
        [Flags]
        public enum CartCheckoutTypeEnum
        {
            AgreeCoeffChanges = 1,
            AgreeCoeffIncrease = 2,
            AgreeSymbolChanges = 4
        }

        /// <summary>
        /// Mutable holder for the Sum, Bonus and IsBonusEnabled snapshot taken by the Save methods.
        /// </summary>
        private class ItemValues
        {
            decimal? _sum, _bonus;
            bool _isBonusEnabled;

            public decimal? Sum { get => _sum; set => _sum = value; }
            public decimal? Bonus { get => _bonus; set => _bonus = value; }
            public bool IsBonusEnabled { get => _isBonusEnabled; set => _isBonusEnabled = value; }

            public ItemValues(decimal? sum, decimal? bonus, bool isBonusEnabled)
            {
                Sum = sum;
                Bonus = bonus;
                IsBonusEnabled = isBonusEnabled;
            }
        }

        /// <summary>
        /// Refreshes a cart from sport line data. It gathers every coefficient, main and extra,
        /// under the events the cart refers to. It then looks up each item's coefficient, updates
        /// the value, baseline and change mark, and sets live betting status. Finally it recomputes
        /// every system and stores the cart back into the matching shared field. It does nothing
        /// for carts in replacement mode, a null cart, empty data or null items.
        /// </summary>
        public static async Task ApplyChangesToTheCart(CommonCart Cart, Dictionary<long, SportType> Data)
        {
            if (!SettingsManager.IsSettingEnabled(LocalAreaQualityKey.MinimizedModeEnabled) && (Cart == liveCart))
                return;

            if (!SettingsManager.IsSettingEnabled(LocalAreaQualityKey.TiledModeEnabled) && (Cart == cart))
                return;

            if (Cart == null)
                return;

            if ((Data == null) || (Data.Count < 1))
                return;

            if (Cart.Items == null)
                return;

            if (Cart.Items.Count < 0)
                return;

            // Items are linked to events through ParentEventId, so items on sub-events are found
            // under their parent event.
            var conductedEvents = Cart.Items.Values.Select(a => a.ParentEventId).ToList();

            var events_found = Data.Values.SelectMany(
                a => a.Championships.Values.SelectMany(b => b.Events.Values)).Where(
                e => conductedEvents.Contains(e.Id)).ToList();

            // Extra coefficients are merged in with Union, so a coefficient reachable both ways is
            // searched only once.
            var coefficients = events_found.SelectMany(e => e.MainCoefficients.Values.SelectMany(
                a => a.Rows.Values.SelectMany(
                b => b.Groups.Values.SelectMany(
                c => c.Coefficients.Values)))).ToList();

            // Pairs each coefficient whose linked value moved with its cart item. Because it is
            // keyed by coefficient, two items resolving to the same coefficient would make Add
            // throw.
            var groupComparisonResults = new Dictionary<BetCoefficient, CommonCartItem>();

            coefficients = coefficients.Union(events_found.SelectMany(e => e.ExtraCoefficients.Values.SelectMany(
                a => a.Rows.Values.SelectMany(
                b => b.Groups.Values.SelectMany(
                c => c.Coefficients.Values))))).ToList();

            foreach (var cartItem in Cart.Items.Values)
            {
                var foundItem = Lookup_NumPer_And_Egual_Group(cartItem, coefficients);

                if (foundItem != null)
                {
                    // A local change newer than the line data is kept only while the linked value
                    // still agrees. A changed linked value is applied even over a newer local
                    // edit.
                    if ((cartItem.ModifyDate > foundItem.ModifyDate) &&
                        (cartItem.LinkedValue == foundItem.LinkedValue))
                        continue;

                    cartItem.CoefficientValue = foundItem.Value;
                    // When the line's linked value differs, the item is marked Up and its baseline
                    // restarts at the new coefficient. The item's own LinkedValue is not changed
                    // here.
                    if (foundItem.LinkedValue != cartItem.LinkedValue)
                    {
                        cartItem.SymbolChange = ChangeDirection.Up;
                        cartItem.FirstCoefficientValue = cartItem.CoefficientValue;
                        groupComparisonResults.Add(foundItem, cartItem);
                    }
                    // A match means the event still offers the bet, so Exists is true. The event
                    // is the object four parents above the coefficient.
                    UpdateCartItemBettingStatusByEvent(
                        foundItem.Parent.Parent.Parent.Parent, cartItem, true, Cart);
                    continue;
                }

                // With no coefficient found, the item's event is looked up by id. A missing event
                // marks a live item Ended, and a present one sets its status with IsActive false
                // when the event is active.
                var foundEvent =
                    Data.Values.SelectMany(a => a.Championships.Values).SelectMany(
                    a => a.Events.Values).ToList().Where(a => a.Id == cartItem.ParentEventId).FirstOrDefault();

                UpdateCartItemBettingStatusByEvent(foundEvent, cartItem, false, Cart);
            }

            var isLive = (Cart is LiveCart);

            // System Id 2 uses the express formula with the live flag, as in MergeCartElements.
            // Every other system uses its ExpressSize and VariantsCount.
            foreach (var cartSystem in Cart.Systems)
                if (cartSystem.Value.Id == 2)
                {
                    cartSystem.Value.FirstCoefficientValue =
                        Convert.ToDecimal(CoeffCalculator.CalculateExpressCoeff(
                            Cart.Items.Values.Select(a => a.FirstCoefficientValue), isLive));

                    cartSystem.Value.OverallCoefficientValue =
                        Convert.ToDecimal(CoeffCalculator.CalculateExpressCoeff(
                            Cart.Items.Values.Select(a => a.CoefficientValue), isLive));
                }
                else
                {
                    cartSystem.Value.FirstCoefficientValue =
                        Convert.ToDecimal(CoeffCalculator.CalculateSystemCoeff(
                            (long)cartSystem.Value.ExpressSize, (long)cartSystem.Value.VariantsCount,
                            Cart.Items.Values.Select(a => a.FirstCoefficientValue)));

                    cartSystem.Value.OverallCoefficientValue =
                        Convert.ToDecimal(CoeffCalculator.CalculateSystemCoeff(
                            (long)cartSystem.Value.ExpressSize, (long)cartSystem.Value.VariantsCount,
                            Cart.Items.Values.Select(a => a.CoefficientValue)));
                }

            // Stores the refreshed cart in the shared field of its kind, replacing whatever
            // instance was there.
            if (Cart is LiveCart)
                liveCart = Cart as LiveCart;
            else if (Cart is Cart)
                cart = Cart as Core.BL.Cart;
        }

        /// <summary>
        /// Adds one coefficient to the hybrid cart. It checks live cart section access first
        /// (Denied) and then authorization (NotFound), and neither check calls the server. The
        /// event id comes from coeff.IdEvent, or from the coefficient's fourth parent when that is
        /// null. A successful reply becomes HybridCartManager.CurrentCart, and a failed one goes to
        /// CheckAuthorizationError. The reply is returned either way.
        /// </summary>
        public static async Task<Core.DAL.HybridCartManager.HybridCartActionCompletedEventArgs> HybridCartAddItemTaskAsync(CancellationToken token, BetCoefficient coeff, long isLive, string LangIso3)
        {
            if ((SegmentsManager.IsSectionAllowed(SegmentsManager.AllowedSections.LiveCart) == false))
                return new Core.DAL.HybridCartManager.HybridCartActionCompletedEventArgs(null, new Core.DL.CallError(Core.DL.CallError.ErrorTypes.BL, (long)AppGlobalStateManager.ErrorTypes.Denied));

            if (AuthorizationManager.IsAuthorized == false)
                return new Core.DAL.HybridCartManager.HybridCartActionCompletedEventArgs(null, new Core.DL.CallError(Core.DL.CallError.ErrorTypes.BL, (long)AppGlobalStateManager.ErrorTypes.NotFound));

            var eventId = (coeff.IdEvent ?? coeff.Parent.Parent.Parent.Parent.Id);

            var apiReply = await
                    Core.DAL.HybridCartManager.HybridCartAdd(token, AuthorizationManager.AuthorizationToken,
                        HybridCartManager.CurrentCart, eventId, coeff.Position, coeff.Value, coeff.LinkedValue, isLive, LangIso3);

            if (apiReply.Error == null)
                HybridCartManager.CurrentCart = apiReply.Reply;
            else
                AuthorizationManager.CheckAuthorizationError(apiReply.Error);

            return apiReply;
        }

        /// <summary>
        /// Places a single bet at once. It empties the hybrid cart, adds the coefficient as live,
        /// puts sum on the added item and sends that cart to HybridCartQuick. The add reply is not
        /// stored as CurrentCart. The hybrid cart is cleared again when the add fails or the quick
        /// call returns no cart.
        /// </summary>
        public static async Task<Core.DAL.HybridCartManager.HybridCartActionCompletedEventArgs> HybridCartMakeQuickBetTaskAsync(CancellationToken token, BetCoefficient coeff, Decimal sum, string LangIso3, long? CheckoutType = null, IProgress<CheckoutProgress> progress = null)
        {
            if ((SegmentsManager.IsSectionAllowed(SegmentsManager.AllowedSections.LiveCart) == false))
                return new Core.DAL.HybridCartManager.HybridCartActionCompletedEventArgs(null, new Core.DL.CallError(Core.DL.CallError.ErrorTypes.BL, (long)AppGlobalStateManager.ErrorTypes.Denied));

            if (AuthorizationManager.IsAuthorized == false)
                return new Core.DAL.HybridCartManager.HybridCartActionCompletedEventArgs(null, new Core.DL.CallError(Core.DL.CallError.ErrorTypes.BL, (long)AppGlobalStateManager.ErrorTypes.NotFound));

            var eventId = (coeff.IdEvent ?? coeff.Parent.Parent.Parent.Parent.Id);

            HybridCartManager.ClearCart();

            var apiReply = await
                   Core.DAL.HybridCartManager.HybridCartAdd(token, AuthorizationManager.AuthorizationToken,
                       HybridCartManager.CurrentCart, eventId, coeff.Position, coeff.Value, coeff.LinkedValue, 1, LangIso3);

            if (apiReply.Error != null)
            {
                AuthorizationManager.CheckAuthorizationError(apiReply.Error);
                HybridCartManager.ClearCart();
                return apiReply;
            }
            else
                apiReply.Reply.Items.FirstOrDefault().Sum = sum;

            // The quick call receives the cart from the add reply, which now carries the sum,
            // rather than CurrentCart.
            apiReply = await Core.DAL.HybridCartManager.HybridCartQuick(token, AuthorizationManager.AuthorizationToken, apiReply.Reply, 1, LangIso3);

            if (apiReply.Reply == null)
                HybridCartManager.ClearCart();

            return apiReply;
        }

        /// <summary>
        /// Removes an item from the hybrid cart by key and then re-lists the cart from the server.
        /// </summary>
        public static async Task<Core.DAL.HybridCartManager.HybridCartActionCompletedEventArgs> HybridCartRemoveItemTaskAsync(CancellationToken token, string key, string LangIso3)
        {
            if ((SegmentsManager.IsSectionAllowed(SegmentsManager.AllowedSections.LiveCart) == false))
                return new Core.DAL.HybridCartManager.HybridCartActionCompletedEventArgs(null, new Core.DL.CallError(Core.DL.CallError.ErrorTypes.BL, (long)AppGlobalStateManager.ErrorTypes.Denied));

            if (AuthorizationManager.IsAuthorized == false)
                return new Core.DAL.HybridCartManager.HybridCartActionCompletedEventArgs(null, new Core.DL.CallError(Core.DL.CallError.ErrorTypes.BL, (long)AppGlobalStateManager.ErrorTypes.NotFound));

            // Removes the first local item with this key. Only if something was removed is the
            // server re-listed with the trimmed cart. A null cart, null items or an unmatched key
            // returns the current cart with no error and no server call.
            if (HybridCartManager.CurrentCart?.Items?.Remove(HybridCartManager.CurrentCart?.Items?.FirstOrDefault(a => a.Key == key)) == true)
            {
                var apiReply = await Core.DAL.HybridCartManager.HybridCartList(token, AuthorizationManager.AuthorizationToken, HybridCartManager.CurrentCart, LangIso3);

                if (apiReply.Error == null)
                    HybridCartManager.CurrentCart = apiReply.Reply;
                else
                    AuthorizationManager.CheckAuthorizationError(apiReply.Error);

                return apiReply;
            }
            else
                return new Core.DAL.HybridCartManager.HybridCartActionCompletedEventArgs(HybridCartManager.CurrentCart, null);
        }

        /// <summary>
        /// Re-lists the hybrid cart from the server behind the same access and authorization
        /// checks, storing a successful reply as CurrentCart.
        /// </summary>
        public static async Task<Core.DAL.HybridCartManager.HybridCartActionCompletedEventArgs> HybridCartListItemsTaskAsync(CancellationToken token, string LangIso3)
        {
            if ((SegmentsManager.IsSectionAllowed(SegmentsManager.AllowedSections.LiveCart) == false))
                return new Core.DAL.HybridCartManager.HybridCartActionCompletedEventArgs(null, new Core.DL.CallError(Core.DL.CallError.ErrorTypes.BL, (long)AppGlobalStateManager.ErrorTypes.Denied));

            if (AuthorizationManager.IsAuthorized == false)
                return new Core.DAL.HybridCartManager.HybridCartActionCompletedEventArgs(null, new Core.DL.CallError(Core.DL.CallError.ErrorTypes.BL, (long)AppGlobalStateManager.ErrorTypes.NotFound));

            var apiReply = await Core.DAL.HybridCartManager.HybridCartList(token, AuthorizationManager.AuthorizationToken,
                HybridCartManager.CurrentCart, LangIso3);

            if (apiReply.Error == null)
                HybridCartManager.CurrentCart = apiReply.Reply;
            else
                AuthorizationManager.CheckAuthorizationError(apiReply.Error);

            return apiReply;
        }

        /// <summary>
        /// Tracks server acceptance of a checkout. It collects the positive request ids of items
        /// and systems, reports the initial result, and polls up to CheckStatusAttempts times, one
        /// second apart. Each successful poll is applied to the matching items and systems and then
        /// reported. Polling stops when nothing is Pending, when cancelled, or when the attempts
        /// run out. Reports go to progress if given, otherwise to CheckoutCompleted.
        /// </summary>
        private static async Task CreateCheckoutTask(CancellationToken token, CommonCheckoutCompletedEventArgs checkoutArgs, bool isLiveCheckout, IProgress<CheckoutProgress> progress)
        {
            var store_req_ids = checkoutArgs.SuccessCart.Items.Where(a => a.Value.RequestInfo > 0).Select(a => a.Value.RequestInfo).ToArray();
            var store_syst_reqs_ids = checkoutArgs.SuccessCart.Systems.Where(a => a.Value.RequestInfo > 0).Select(a => a.Value.RequestInfo).ToArray();
            // Union removes duplicates, so an id shared by an item and a system is polled once.
            var total_reqs_ids = store_req_ids.Union(store_syst_reqs_ids).ToArray();

            // With no request ids there is nothing to wait for. Everything is marked Accepted and
            // the method returns without sending any report.
            if (total_reqs_ids.Count() <= 0)
            {
                foreach (var item in checkoutArgs.SuccessCart.Items)
                    item.Value.CheckoutInfo = CheckoutState.Accepted;

                foreach (var systemItem in checkoutArgs.SuccessCart.Systems)
                    systemItem.Value.CheckoutInfo = CheckoutState.Accepted;

                return;
            }

            if (progress != null)
                progress.Report(new CheckoutProgress(checkoutArgs, null));
            else
                CheckoutCompleted(checkoutArgs, null);

            GetCheckoutStatusCompletedEventArgs lastEventArgs = null;
            var completed = false;
            for (int i = 0; i < CheckStatusAttempts; i++)
            {
                if (token.IsCancellationRequested)
                    break;

                lastEventArgs = await GetCheckoutStatus(token, AuthorizationManager.AuthorizationToken, isLiveCheckout, total_reqs_ids);

                if (lastEventArgs.Error == null)
                {
                    foreach (var state in lastEventArgs.Status)
                    {
                        // An item match takes precedence, so a state whose id belongs to an item
                        // is never applied to a system.
                        var cartItem = checkoutArgs.SuccessCart.Items.Values.Where(t => t.RequestInfo == state.Key).FirstOrDefault();

                        if (cartItem != null)
                            cartItem.CheckoutInfo = state.Value;
                        else
                        {
                            var systemItem = checkoutArgs.SuccessCart.Systems.Values.Where(t => t.RequestInfo == state.Key).FirstOrDefault();

                            if (systemItem != null)
                            {
                                systemItem.CheckoutInfo = state.Value;

                                // A system's state is copied onto every item. When a poll holds
                                // both item and system states, the final item states therefore
                                // depend on the order of entries in Status.
                                foreach (var item in checkoutArgs.SuccessCart.Items.Values)
                                    item.CheckoutInfo = state.Value;
                            }
                        }
                    }

                    if (progress != null)
                        progress.Report(new CheckoutProgress(checkoutArgs, lastEventArgs));
                    else
                        CheckoutCompleted(checkoutArgs, lastEventArgs);

                    // Completion means no Pending state is left in this poll. A failed poll never
                    // sets it, so polling continues after an error.
                    if (lastEventArgs.Status.Values.Count(t => t == CheckoutState.Pending) == 0)
                    {
                        completed = true;
                        break;
                    }
                }

                try
                {
                    // The delay runs after failed polls as well. Cancelling during the wait throws
                    // OperationCanceledException, which is caught here to end the loop quietly.
                    await Task.Delay(CheckStatusDelay, token);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
            }

            // The error from the last poll wins. Otherwise an unfinished run gets a NotReady error
            // with a fixed message; for example, a cancel before the first poll leaves
            // lastEventArgs null and completed false, so NotReady is set.
            if ((lastEventArgs != null) && (lastEventArgs.Error != null))
                checkoutArgs.Error = lastEventArgs.Error;
            else if (!completed)
                checkoutArgs.Error = new Core.DL.CallError(Core.DL.CallError.ErrorTypes.BL, (long)AppGlobalStateManager.ErrorTypes.NotReady, checkoutArgs.Url, "Время ожидания истекло. Мы смумели обновить на сервере коэффициенты");
        }

        /// <summary>
        /// Fetches checkout states for the given request ids. The section checked depends on
        /// isLiveCheckout, and the current language is passed along. Authorization errors are
        /// handed to CheckAuthorizationError and the reply is returned either way.
        /// </summary>
        public static async Task<GetCheckoutStatusCompletedEventArgs> GetCheckoutStatus(CancellationToken token, string accessToken, bool isLiveCheckout, long[] idReq)
        {
            if ((SegmentsManager.IsSectionAllowed(isLiveCheckout ? SegmentsManager.AllowedSections.LiveCart : SegmentsManager.AllowedSections.Cart) == false))
                return new GetCheckoutStatusCompletedEventArgs(null, new Core.DL.CallError(Core.DL.CallError.ErrorTypes.BL, (long)AppGlobalStateManager.ErrorTypes.Denied));

            if (AuthorizationManager.IsAuthorized == false)
                return new GetCheckoutStatusCompletedEventArgs(null, new Core.DL.CallError(Core.DL.CallError.ErrorTypes.BL, (long)AppGlobalStateManager.ErrorTypes.NotFound));

            var apiReply = await Core.DAL.CartManager.GetCheckoutStatus(token, AuthorizationManager.AuthorizationToken, isLiveCheckout, idReq, Core.DL.LanguageMapper.CurrentLanguage);

            if (apiReply.Error != null)
                AuthorizationManager.CheckAuthorizationError(apiReply.Error);

            return apiReply;
        }

    }
}
