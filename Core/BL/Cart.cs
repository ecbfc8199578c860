using Core.BL.Managers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.BL
{
    [Serializable]
    /// <summary>
    /// Common cart class for both cart and Live cart
    /// </summary>
    public class CommonCart
    {
        /// <summary>
        /// Timestamp of latest update
        /// Used to store date of latest coefficients checking(via updating in past)
        /// </summary>
        public long TimeStamp { get; set; }
        /// <summary>
        /// Actual cart items
        /// </summary>
        public Dictionary<string, CommonCartItem> Items { get; set; }
        /// <summary>
        /// Actual cart systems
        /// </summary>
        public Dictionary<long, CommonBetSystem> Systems { get; set; }

        /// <summary>
        /// These statics are shared by every cart instance, live and pre-match alike.
        /// </summary>
        public static decimal FreeBetBalance = 0;
        public string Message { get; set; }

        /// <summary>
        /// Turning this off stops BettingStatus setters on cart items from raising property change
        /// notifications, though the new value is still stored.
        /// </summary>
        public static bool IsRaiseItemChangesEnabled = true;

        public static bool AgreeCoeffIncrease = false;
        public static bool AgreeCoeffChanges = false;
        public static bool AgreeSymbolChanges = false;
        public static decimal MinSum { get; set; }

        private static decimal? bonusPercent;
        /// <summary>
        /// Clamped to the range 0 to 100, so 150 is stored as 100 and -5 as 0; null is kept to mean
        /// no bonus percent.
        /// </summary>
        public static decimal? BonusPercent { get { return bonusPercent; }
            set {
            if (value == null)
            {
                bonusPercent = value;
            }
            else if (value > 100)
            {
                bonusPercent = 100;
            }
            else if (value.Value < 0)
            {
                bonusPercent = 0;
            }
            else
            {
                bonusPercent = value;
            } } }
        /// <summary>
        /// Returns true only when at least one checkout-eligible item has a change the bettor has
        /// not agreed to; an empty cart or a cart with no eligible items never needs confirmation.
        /// </summary>
        public bool AgreeConfirmNeeded
        {
            get
            {
                // Each cart type has its own setting, so turning confirmation off for live betting
                // leaves pre-match checks in place and the reverse.
                if (this is LiveCart && !Managers.SettingsManager.IsSettingEnabled(eSetting.AgreeConfirmLive))
                    return false;
                if (this is Cart && !Managers.SettingsManager.IsSettingEnabled(eSetting.AgreeConfirmPrematch))
                    return false;

                var itemsWithCheckOut = Items.Values.Where(a => a.CanItemCheckout()).ToList();
                if (itemsWithCheckOut != null && itemsWithCheckOut.Count > 0)
                {
                    // Symbol changes are checked first, so AgreeCoeffChanges cannot skip
                    // confirmation of a changed symbol unless AgreeSymbolChanges is also set.
                    if (!AgreeSymbolChanges && (itemsWithCheckOut.Count(a => a.SymbolChange != ChangeDirection.None) > 0))
                    {
                        return true;
                    }
                    else if (AgreeCoeffChanges)
                    {
                        return false;
                    }
                    // Agreeing only to increases still requires confirmation when any coefficient
                    // went down; without that agreement any change in either direction requires
                    // it.
                    if (AgreeCoeffIncrease)
                    {
                        if (itemsWithCheckOut.Count(a => a.CoefficientChange == ChangeDirection.Down) > 0)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (itemsWithCheckOut.Count(a => a.CoefficientChange != ChangeDirection.None) > 0)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }

            // Any assigned value, true or false, clears the recorded changes of every item and
            // system; the value itself is ignored.
            set
            {
                // Only Items is checked for null; Systems is iterated unchecked.
                if (Items == null)
                    return;
                foreach (var item in Items.Values)
                {
                    item.ResetChanges();
                }
                foreach (var system in Systems.Values)
                {
                    system.ResetChanges();
                }
            }
        }
        /// <summary>
        /// Default bet system of combinations of 2
        /// </summary>
        public CommonCart()
        {
            TimeStamp = 0;
            Items = new Dictionary<string, CommonCartItem>();
            // Every new cart starts with the Two Folds system keyed by its Id of 2.
            Systems = new Dictionary<long, CommonBetSystem>
            {
                // Adding default Two Folds bet system
                {2, new CommonBetSystem { Id = 2, Name = "Two Folds", VariantsCount = 1 }}
            };
        }
    }
    /// <summary>
    /// Class for live cart checkout operation
    /// </summary>
    [Serializable]
    public class LiveCart :CommonCart
    {
        /// <summary>
        /// Cart item class with event betting status
        /// </summary>
        [Serializable]
        public class CartItem : CommonCartItem, System.ComponentModel.INotifyPropertyChanged
        {
            protected EventBettingStatus bettingStatus;
            /// <summary>
            /// Event betting status, e.g. if the event is live and it's ok to bet
            /// </summary>
            public EventBettingStatus BettingStatus
            {
                get
                {
                    return bettingStatus;
                }
                set
                {
                    // Notification fires only on an actual change, so assigning the same status
                    // twice raises nothing.
                    if (bettingStatus != value)
                    {
                        bettingStatus = value;
                        if (IsRaiseItemChangesEnabled)
                        {
                            RaisePropertyChanged("BettingStatus");
                        }
                    }
                }
            }
            /// <summary>
            /// Indicates event betting status: whether it's ok to bet or not
            /// </summary>
            public enum EventBettingStatus
            {
                Ok,
                Suspended,
                Ended
            }
            /// <summary>
            /// A live selection is eligible only while its event is Ok; Suspended or Ended excludes
            /// it from checkout and from confirmation checks.
            /// </summary>
            public override bool CanItemCheckout()
            {
                return base.CanItemCheckout() && this.BettingStatus == EventBettingStatus.Ok;
            }
        }
        public LiveCart():base() {}

        public Managers.CartManager.LiveCartCheckoutCompletedEventArgs.ActionStatus LastCheckoutCompletedStatus { get; set; }
    }

    [Serializable]
    /// <summary>
    ///  Cart class for checkout operation
    /// </summary>
    public class Cart:CommonCart
    {
        /// <summary>
        /// Cart item class with BettingStatus
        /// </summary>
        [Serializable]
        public class CartItem:CommonCartItem
        {
            protected EventBettingStatus bettingStatus;
            /// <summary>
            /// Event betting status, e.g. whether its ok or not to bet on the event
            /// </summary>
            public EventBettingStatus BettingStatus
            {
                get
                {
                    return bettingStatus;
                }
                set
                {
                    if (bettingStatus != value)
                    {
                        bettingStatus = value;
                        if (IsRaiseItemChangesEnabled)
                        {
                            RaisePropertyChanged("BettingStatus");
                        }
                    }
                }
            }
            /// <summary>
            /// Indicates event betting status: whether it's ok to bet or not
            /// </summary>
            public enum EventBettingStatus
            {
                Ok,
                EventIsAlreadyLive,
                DateChanged
            }
            /// <summary>
            /// A pre-match selection whose event went live or changed date is excluded from
            /// checkout and from confirmation checks.
            /// </summary>
            public override bool CanItemCheckout()
            {
                return base.CanItemCheckout() && this.BettingStatus == EventBettingStatus.Ok;
            }
        }

        public Managers.CartManager.CartCheckoutCompletedEventArgs.ActionStatus LastCheckoutCompletedStatus { get; set; }
    }
}
