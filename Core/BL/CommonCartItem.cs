/*
 * A bet-slip line item that keeps its stake, bonus, coefficient and limits, works out the sums and
 * potential win from them, and records whether the coefficient, symbol or maximum bet rose or fell
 * since a reference point. Most setters store the new value, update the related change-direction
 * flag, and raise PropertyChanged for the property itself and for the computed properties that
 * depend on it. Except for IsLive and CheckoutInfo, those notifications are raised only while the
 * static CommonCart.IsRaiseItemChangesEnabled flag is set. RaiseChanges can re-announce the
 * display properties afterwards, and ResetChanges makes the current values the new reference for
 * later comparisons.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ComponentModel;

using Core.BL;

namespace Core.BL 
{
    /// <summary>
    /// Implements INotifyPropertyChanged so bound views refresh when a setter or RaiseChanges
    /// announces a property name.
    /// </summary>
    [Serializable]
    public class CommonCartItem : INotifyPropertyChanged 
    {
        /// <summary>
        /// Sum and Bonus start at zero rather than null, so TotalSum and PotentialWin are 0 on a
        /// new item instead of depending on null handling.
        /// </summary>
        public CommonCartItem() 
        {
            sum = new decimal?(decimal.Zero);
            bonus = new decimal?(decimal.Zero);
            CheckoutInfo = CheckoutState.NA;
        }
        
        /// <summary>
        /// Identifies the item by event and position, for example EventId 123 and Position 4 give
        /// "123_4"; two items for the same event and position share a key.
        /// </summary>
        public string Key 
        {
            get 
            {
                return EventId + "_" + Position;
            }
        }
        public string Id { get; set; }

        public DateTime BeginDate { get; set; }

        public long ChampId { get; set; }

        public long EventId { get; set; }

        /// <summary>
        /// Parent event ID
        /// </summary>
        public long ParentEventId { get; set; }

        public string ChampName { get; set; }

        public string Message { get; set; }
        public long Position { get; set; }

        public long RequestInfo { get; set; }

        public long Timestamp { get; set; }

        protected bool isLive;

        /// <summary>
        /// Unlike most setters here, IsLive and CheckoutInfo raise their notification whether or
        /// not CommonCart.IsRaiseItemChangesEnabled is set.
        /// </summary>
        public bool IsLive
        {
            get
            {
                return this.isLive;
            }
            set
            {
                if (this.isLive != value)
                {
                    this.isLive = value;
                    this.RaisePropertyChanged("IsLive");
                }
            }
        }

        protected CheckoutState checkoutInfo;

        public CheckoutState CheckoutInfo
        {
            get
            {
                return this.checkoutInfo;
            }
            set
            {
                if (this.checkoutInfo != value)
                {
                    this.checkoutInfo = value;
                    this.RaisePropertyChanged("CheckoutInfo");
                }
            }
        }

        /// <summary>
        /// Swaps each value in the pairs 4↔8, 5↔10, 6↔471 and 7↔472, so Position 6 gives 471 and
        /// Position 472 gives 7; any other Position, including the ones not listed, gives 0.
        /// </summary>
        public long GetAdditionalPossition
        {
            get
            {
                long analytOrder = 0;
                switch (Position)
                {
                    case 4:
                        analytOrder = 8;
                        break;
                    case 5:
                        analytOrder = 10;
                        break;
                    case 6:
                        analytOrder = 471;
                        break;
                    case 7:
                        analytOrder = 472;
                        break;
                    case 8:
                        analytOrder = 4;
                        break;
                    case 10:
                        analytOrder = 5;
                        break;
                    case 471:
                        analytOrder = 6;
                        break;
                    case 472:
                        analytOrder = 7;
                        break;
                }

                return analytOrder;
            }
        }

        private decimal? linkedValue;

        public decimal? LinkedValue1 { get; set; }
        public decimal? LinkedValue2 { get; set; }

        /// <summary>
        /// FirstLinkedValue keeps the value assigned while the linked value was still null; later
        /// non-null assignments leave it alone until ResetChanges copies the current value over it.
        /// </summary>
        public decimal? LinkedValue 
        {
            get { return linkedValue; }
            set 
            {
                // The check runs before the assignment, so setting 1.5 and then 1.7 leaves
                // FirstLinkedValue at 1.5. Setting null and then 2.0 makes FirstLinkedValue 2.0,
                // because the stored value was null again.
                if (this.linkedValue == null) FirstLinkedValue = value;
                linkedValue = value; 
            }
        }

        public decimal? FirstLinkedValue { get; set; }

        public long ModifyDate { get; set; }

        public long LocalOrder { get; set; }


        public bool IsOnlyOrdinar { get; set; }

        public string Group { get; set; }

        public string ColName { get; set; }

        private long? numPer;

        /// <summary>
        /// A zero is stored as null, so readers see either a positive count, a negative count, or
        /// "not set", and never 0.
        /// </summary>
        public long? NumPer
        {
            get { return numPer; }
            set { numPer = value == 0 ? (long?)null : value; }
        }

        public long IdTemplate { get; set; }

        protected bool isActive;

        /// <summary>
        /// An item can be checked out only while it is active, because CanItemCheckout returns this
        /// flag unless a subclass overrides it.
        /// </summary>
        public bool IsActive 
        {
            get { return isActive; }
            set 
            {
                if(isActive != value)
                {
                    isActive = value;

                    if (CommonCart.IsRaiseItemChangesEnabled)
                        RaisePropertyChanged("IsActive");
                }
            }
        }

        public virtual bool CanItemCheckout()
        {
            return this.IsActive;
        }

        protected string name;

        public string Name 
        {
            get { return this.name; }
            set 
            {
                if (this.name != value)
                {
                    this.name = value;

                    if (CommonCart.IsRaiseItemChangesEnabled)
                        RaisePropertyChanged("Name");
                }
            }
        }

        protected string symbol;

        /// <summary>
        /// SymbolChange is only ever moved to Up here, and only when a non-empty symbol is
        /// replaced; the first symbol assigned leaves the direction as it was.
        /// </summary>
        public string Symbol 
        {
            get { return this.symbol; }
            set 
            {
                if (this.symbol != value)
                {
                    if (!string.IsNullOrEmpty(this.symbol))
                    {
                        this.SymbolChange = ChangeDirection.Up;
                    }

                    this.symbol = value;
                    
                    if (CommonCart.IsRaiseItemChangesEnabled)
                        RaisePropertyChanged("Symbol");
                }
            }
        }

        protected decimal maximumBet;

        /// <summary>
        /// MaxChange records whether the limit dropped or grew, for example 100 to 50 gives Down
        /// and 50 to 100 gives Up.
        /// </summary>
        public decimal MaximumBet 
        {
            get { return this.maximumBet; }
            set 
            {
                if (this.maximumBet != value)
                {
                    // A zero on either side means there is no earlier or no current limit to
                    // compare, so the direction is cleared instead of reporting a jump from or to
                    // zero.
                    if (this.maximumBet == decimal.Zero || value == decimal.Zero)
                    {
                        this.MaxChange = ChangeDirection.None;
                    }
                    else
                    {
                        this.MaxChange = this.maximumBet > value ? ChangeDirection.Down : ChangeDirection.Up;
                    }

                    this.maximumBet = value;

                    if (CommonCart.IsRaiseItemChangesEnabled)
                        RaisePropertyChanged("MaximumBet");
                }
            }
        }
        
        protected decimal? sum;

		/// <summary>
		/// Changing the stake also changes every value computed from it, so those names are
		/// announced here even though the Sum notification itself is not raised by this setter.
		/// </summary>
		public decimal? Sum { 
			
            get { return this.sum; }
            set 
            {
                if (this.sum != value)
                {
                    this.sum = value;
                    if (CommonCart.IsRaiseItemChangesEnabled)
                    {
                        RaisePropertyChanged("PotentialWin");
                        RaisePropertyChanged("TotalSum");
                        RaisePropertyChanged("SumWithoutBonus");
                        RaisePropertyChanged("BonusMax");
                    }
                }
            }
        
        }

        protected decimal? bonus;

        public decimal? Bonus
        {
            get { return this.bonus; }

            set
            {
                if (this.bonus != value)
                {
                    this.bonus = value;

                    if (CommonCart.IsRaiseItemChangesEnabled)
                    {
                        RaisePropertyChanged("PotentialWin");
                        RaisePropertyChanged("TotalSum");
                        RaisePropertyChanged("SumWithoutBonus");
                    }
                }
            }
        }

        protected bool freeBet;

        /// <summary>
        /// Switching free bet on or off resets the stake to zero and sets the bonus either to the
        /// cart's free-bet balance or to zero, through the Sum and Bonus setters.
        /// </summary>
        public bool FreeBet 
        {
            get { return this.freeBet; }
            set 
            {
                if (this.freeBet != value)
                {
                    this.freeBet = value;

                    if (this.freeBet)
                    {
                        this.Bonus = CommonCart.FreeBetBalance;
                        this.Sum = decimal.Zero;
                    }
                    else
                    {
                        this.Bonus = decimal.Zero;
                        this.Sum = decimal.Zero;
                    }

                    // The early return only skips the extra notifications; Bonus and Sum have
                    // already been changed above even when notifications are disabled.
                    if (!CommonCart.IsRaiseItemChangesEnabled) return;
                    
                    RaisePropertyChanged("Sum");
                    RaisePropertyChanged("Bonus");
                    RaisePropertyChanged("FreeBet");
                    RaisePropertyChanged("BonusMax");
                }
            }
        }

        /// <summary>
        /// Gives the stake minus the bonus, for example Sum 10 and Bonus 3 give 7; a null Sum
        /// returns 0 directly.
        /// </summary>
        public decimal SumWithoutBonus
        {
            get 
            {
				if (this.Sum == null) return decimal.Zero;
                decimal balance = (decimal) this.Sum;

                decimal? bonus = this.Bonus;

                // If Bonus is null, the lifted subtraction gives null, and the coalesce below
                // turns that into 0 instead of returning the stake.
                decimal? result = balance - bonus;

                return result ?? decimal.Zero;
            }
        }

        /// <summary>
        /// Adds the bonus only while IsBonusEnabled is set, for example Sum 10 and Bonus 5 give 15
        /// when enabled and 10 when disabled; null parts count as 0.
        /// </summary>
        public decimal TotalSum
        {
            get
            {
                decimal balance = 0;

                if (this.Sum != null) balance += (decimal) this.Sum;

                if (this.IsBonusEnabled)
                {
                    decimal? bonus = this.Bonus;
                    balance += bonus.GetValueOrDefault();
                }

                return balance;
            }
        }

        protected bool isBonusEnabled;
        
        public bool IsBonusEnabled 
        {
            get { return this.isBonusEnabled; }
            set 
            {
                if (this.isBonusEnabled != value)
                {
                    this.isBonusEnabled = value;

                    if (CommonCart.IsRaiseItemChangesEnabled)
                    {
                        RaisePropertyChanged("IsBonusEnabled");
                        RaisePropertyChanged("TotalSum");
                        RaisePropertyChanged("PotentialWin");
                    }
                }
            }
        }

		
		/// <summary>
		/// Returns null when the cart has no bonus percent, 0 when the stake is null, and otherwise
		/// the bonus amount derived from the stake.
		/// </summary>
		public decimal? BonusMax
		{
			get 
			{
				if (CommonCart.BonusPercent != null)
				{
					decimal? balance = Sum;
					if (balance == null) return decimal.Zero;
                    // Computes stake × p / (100 − p), for example a stake of 90 at 10% gives 90 ×
                    // 10 / 90 = 10, which is 10% of the combined 100.
                    return (balance.Value * CommonCart.BonusPercent.Value) / (100 - CommonCart.BonusPercent.Value);
				}

				return null;
			}
		}

        /// <summary>
        /// Makes the current linked and coefficient values the new reference points and clears all
        /// three change directions, so arrows restart from the present state.
        /// </summary>
        public void ResetChanges()
        {
            this.FirstLinkedValue = this.LinkedValue;
            this.FirstCoefficientValue = this.CoefficientValue;
            this.SymbolChange = ChangeDirection.None;
            this.CoefficientChange = ChangeDirection.None;
            this.MaxChange = ChangeDirection.None;
        }

        protected decimal firstCoefficientValue;

        /// <summary>
        /// Setting the reference recomputes CoefficientChange against the current coefficient. A
        /// reference above the current value gives Down, one below it gives Up, and an equal
        /// reference or a zero current coefficient gives None.
        /// </summary>
        public decimal FirstCoefficientValue 
        {
            get { return this.firstCoefficientValue; }
            set 
            {
                if (this.firstCoefficientValue != value)
                {
                    this.firstCoefficientValue = value;

                    if (this.CoefficientValue != value && this.CoefficientValue != decimal.Zero)
                    {
                        this.CoefficientChange =
                                (this.FirstCoefficientValue > this.CoefficientValue) ?
                                        ChangeDirection.Down : ChangeDirection.Up;
                    }
                    else
                    {
                        this.CoefficientChange = ChangeDirection.None;
                    }

                    if (CommonCart.IsRaiseItemChangesEnabled)
                        RaisePropertyChanged("FirstCoefficientValue");

                    if (CommonCart.IsRaiseItemChangesEnabled)
                        RaisePropertyChanged("LineValue");
                }
            }
        }
		
        protected decimal coefficientValue;
            
        /// <summary>
        /// The first non-zero coefficient assigned after a zero also becomes the reference value,
        /// so a new item starts with no change direction.
        /// </summary>
        public decimal CoefficientValue 
        {
            get { return this.coefficientValue; }
            set 
            {
                // This runs before the equality check and before the field is updated. The
                // FirstCoefficientValue setter therefore still compares against the old zero and
                // sets None, and the comparison below then works against the new reference.
                if (this.coefficientValue == decimal.Zero && value != decimal.Zero)
                {
                    this.FirstCoefficientValue = value;
                }

                // Repeating the same value changes nothing and raises no notifications.
                if (this.coefficientValue == value) return;

                this.coefficientValue = value;

                // For example, with a reference of 1.5, setting 1.8 gives Up and 1.2 gives Down.
                // Setting 0 or a negative value, or returning to 1.5, gives None.
                if (this.coefficientValue > decimal.Zero && value != this.FirstCoefficientValue)
                {
                    this.CoefficientChange =
                            (this.FirstCoefficientValue > this.CoefficientValue) ?
                                    ChangeDirection.Down : ChangeDirection.Up;
                }
                else
                {
                    this.CoefficientChange = ChangeDirection.None;
                }

                if (CommonCart.IsRaiseItemChangesEnabled)
                    RaisePropertyChanged("PotentialWin");

                if (CommonCart.IsRaiseItemChangesEnabled)
                    RaisePropertyChanged("CoefficientValue");
								
                if (CommonCart.IsRaiseItemChangesEnabled)
                    RaisePropertyChanged("LineValue");
            }
        }

        /// <summary>
        /// Compares the exact decimal values, so 1.50 and 1.5 count as equal.
        /// </summary>
        public bool IsCurrentValueEqualsToFirst
        {
            get { return this.CoefficientValue == this.FirstCoefficientValue; }
        }

        /// <summary>
        /// PosibleWin by event
        /// </summary>
        public decimal PotentialWin 
        { 
            // Multiplies TotalSum by the coefficient, for example Sum 10 with an enabled Bonus of
            // 5 at coefficient 2 gives 30; with the bonus disabled the same item gives 20.
            get 
            {
                return this.TotalSum * this.CoefficientValue; 
            }
        }
        
        protected int checkoutError;

        /// <summary>
        /// The setter raises no notification, so a view learns of a new error code only through
        /// RaiseChanges.
        /// </summary>
        public int CheckoutError 
        {
            get { return this.checkoutError; }
            set { this.checkoutError = value;  }
        }

        protected ChangeDirection coefficientChange;

        public ChangeDirection CoefficientChange 
        {
            get { return this.coefficientChange; }
            set 
            {
                if (this.coefficientChange != value)
                {
                    this.coefficientChange = value;

                    if (CommonCart.IsRaiseItemChangesEnabled)
                        RaisePropertyChanged("CoefficientChange");
                }
            }
        }

        protected ChangeDirection symbolChange;

        public ChangeDirection SymbolChange 
        {
            get { return this.symbolChange; }
            set 
            {
                if (this.symbolChange != value)
                {
                    this.symbolChange = value;

                    if (CommonCart.IsRaiseItemChangesEnabled)
                        RaisePropertyChanged("SymbolChange");
                }
            }
        }

        protected ChangeDirection maxChange;

        public ChangeDirection MaxChange 
        {
            get { return this.maxChange; }
            protected set 
            {
                if (this.maxChange != value)
                {
                    this.maxChange = value;

                    if (CommonCart.IsRaiseItemChangesEnabled)
                        RaisePropertyChanged("MaxChange");
                }
            }
        }

        protected bool isLast;

        public bool IsLast 
        {
            get { return this.isLast; }
            set 
            {
                if (this.isLast != value)
                {
                    this.isLast = value;

                    if (CommonCart.IsRaiseItemChangesEnabled)
                        RaisePropertyChanged("IsLast");
                }
            }
        }

        /// <summary>
        /// Re-announces the item's display properties in one pass; nothing is raised while the
        /// cart-wide flag is off, so callers turn the flag back on before calling this.
        /// </summary>
        public void RaiseChanges()
        {
            if (!CommonCart.IsRaiseItemChangesEnabled) return;

            this.RaisePropertyChanged("Name");
            this.RaisePropertyChanged("Symbol");
            this.RaisePropertyChanged("MaximumBet");
            this.RaisePropertyChanged("FirstCoefficientValue");
            this.RaisePropertyChanged("CoefficientValue");
            this.RaisePropertyChanged("LineValue");
            this.RaisePropertyChanged("PotentialWin");
            this.RaisePropertyChanged("IsCurrentValueEqualsToFirst");
            this.RaisePropertyChanged("CoefficientChange");
            this.RaisePropertyChanged("SymbolChange");
            this.RaisePropertyChanged("MaxChange");
            this.RaisePropertyChanged("Bonus");
            this.RaisePropertyChanged("FreeBet");
            this.RaisePropertyChanged("CheckoutError");
            this.RaisePropertyChanged("CheckoutInfo");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event on this item only if at least one handler is attached; callers can use
        /// it to announce properties that have no setter of their own.
        /// </summary>
        public void RaisePropertyChanged(string PropertyName)
        {
            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}
