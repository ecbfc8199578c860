/*
 * Holds one bet-system entry of a cart: the stake, the bonus, the coefficients and the maximum
 * bet, plus totals derived from them, and raises PropertyChanged so bound views refresh. Each
 * setter compares before assigning, so events fire only on real changes. Most notifications depend
 * on CommonCart.IsRaiseItemChangesEnabled, but the Sum and CheckoutInfo setters raise regardless.
 * The first nonzero OverallCoefficientValue seeds FirstCoefficientValue, and later coefficient
 * changes set CoefficientChange relative to that first value. ResetChanges rebases the first value
 * onto the current one, and RaiseChanges re-announces a fixed set of properties.
 */
using System;
using System.ComponentModel;

namespace Core.BL
{
    [Serializable]
    public class CommonBetSystem : INotifyPropertyChanged
    {
        protected CheckoutState checkoutInfo;
        protected decimal firstCoefficientValue;
        protected decimal? sum;
        protected decimal? bonus;
        protected bool isBonusEnabled;
        protected bool freeBet;
        protected decimal maximumBet;
        protected decimal overallCoefficientValue;
        /// <summary>
        /// Directions relative to a reference: the coefficient is compared with the first
        /// coefficient seen, and the maximum with the previous maximum.
        /// </summary>
        protected ChangeDirection coefficientChange;
        protected ChangeDirection maxChange;

        #region Public properties
        public long Id { get; set; }

        public string Name { get; set; }

        public long VariantsCount { get; set; }

        public long ExpressSize { get; set; }

        public long BetsCount { get; set; }

        public long RequestInfo { get; set; }
        #endregion

        public CommonBetSystem()
        {
            // Sum and Bonus start at 0 rather than null, so the derived totals begin as plain
            // zeros.
            this.sum = new decimal?(default(decimal));
            this.bonus = new decimal?(default(decimal));
            // No handler can be attached yet inside the constructor, so any event raised here
            // reaches no one.
            this.CheckoutInfo = CheckoutState.NA;
        }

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
                    checkoutInfo = value;
                    RaisePropertyChanged("CheckoutInfo");
                }
            }
        }

        public decimal? BonusMax
        {
         
            get
           
            {
                // Gives the bonus that makes up BonusPercent of stake plus bonus. For example, Sum
                // 80 and BonusPercent 20 give 80*20/80 = 20, which is 20% of 100. The result is
                // null without a percent and 0 without a Sum.
                return !CommonCart.BonusPercent.HasValue
                    ? null
                    : new decimal?(Sum == null ? 0 : (Sum.Value * CommonCart.BonusPercent.Value) / (100 - CommonCart.BonusPercent.Value));
            }
        }

        // С какого коэффициента пришел ставка
        public decimal FirstCoefficientValue
        {
            get
            {
                return this.firstCoefficientValue;
            }
            set
            {
                if (firstCoefficientValue != value)
                {
                    firstCoefficientValue = value;
                    // Compares the new first value with the current coefficient. First 2.0 against
                    // current 1.8 gives Down, meaning the current value fell below the first. When
                    // the current value is zero or equal, the result is None.
                    CoefficientChange = OverallCoefficientValue != value 
                        ? OverallCoefficientValue != decimal.Zero 
                            ? (FirstCoefficientValue > OverallCoefficientValue ? ChangeDirection.Down : ChangeDirection.Up) 
                            : ChangeDirection.None 
                        : ChangeDirection.None;

                    // Both notifications are gated, so with raising disabled the bound first value
                    // and equality flag go stale until RaiseChanges.
                    if (CommonCart.IsRaiseItemChangesEnabled)
                        RaisePropertyChanged("FirstCoefficientValue");

                    if (CommonCart.IsRaiseItemChangesEnabled)
                        RaisePropertyChanged("IsCurrentValueEqualsToFirst");
                }
            }
        }

        public bool IsCurrentValueEqualsToFirst
        {
            get
            {
                // An exact decimal comparison, so 1.80 and 1.8 count as equal.
                return this.OverallCoefficientValue == this.FirstCoefficientValue;
            }
        }

        public void ResetChanges()
        {
            // If the first value already equals the current one, the setter does nothing, which is
            // why the direction is also cleared explicitly on the next line.
            this.FirstCoefficientValue = this.OverallCoefficientValue;
            this.CoefficientChange = ChangeDirection.None;
            this.MaxChange = ChangeDirection.None;
           }

        // Stake / Amount of the bet

        public decimal? Sum
        {
            get
            {
                return this.sum;
            }
            set
            {
                if (this.sum != value)
                {
                    // Unlike the other setters, these notifications ignore
                    // IsRaiseItemChangesEnabled.
                    sum = value; 
                    this.RaisePropertyChanged("PotentialWin");
                    this.RaisePropertyChanged("TotalSum");
                    this.RaisePropertyChanged("SumWithoutBonus");
                    this.RaisePropertyChanged("Sum");
                }
            }
        }

        // Bonus
        public decimal? Bonus
        {
            get { return this.bonus; }
            set
            {
                if (this.bonus != value)
                {
                    bonus = value;
                    if (CommonCart.IsRaiseItemChangesEnabled)
                    {
                        this.RaisePropertyChanged("PotentialWin");
                        this.RaisePropertyChanged("TotalSum");
                        this.RaisePropertyChanged("SumWithoutBonus");
                    }
                }
            }
        }

        public decimal SumWithoutBonus
        {
            get
            {
                var valueSum = Sum;
                var valueBonus = Bonus;
                // Subtracts the bonus whatever IsBonusEnabled says. For example, Sum 50 and Bonus
                // 10 give 40. A null Sum, or a null Bonus (which makes the subtraction null),
                // yields 0.
                return (!valueSum.HasValue) ? decimal.Zero : (valueSum.Value - valueBonus) ?? decimal.Zero;
            }
        }
        public decimal TotalSum
        {
            get
            {
                // Stake plus bonus, with the bonus counted only when enabled: Sum 50 and Bonus 10
                // give 60 if enabled, 50 if not.
                var result = new decimal(); // default is 0
                var sum = Sum;
                if (sum.HasValue)
                    result += sum ?? new decimal();
                if (IsBonusEnabled)
                {
                    decimal bonus = Bonus ?? new decimal();
                    result += bonus;
                }
                return result;
            }
        }

        // Flag for bonus. Whether to add bonuses to the bet
        public bool IsBonusEnabled
        {
            get { return this.isBonusEnabled; }
            set
            {
                if (this.isBonusEnabled != value)
                {
                    isBonusEnabled = value;
                    if (CommonCart.IsRaiseItemChangesEnabled)
                    {
                        RaisePropertyChanged("IsBonusEnabled"); 
                        RaisePropertyChanged("TotalSum");
                        RaisePropertyChanged("PotentialWin");
                    }
                }
            }
        }

        public bool FreeBet
        {
            get { return freeBet; }
            set
            {
                if (freeBet != value)
                {
                    freeBet = value;
                    // Bonus - only for UI bindings
                    this.Bonus = new decimal?(value ? CommonCart.FreeBetBalance : 0m);
                    // Each toggle clears the stake, so it has to be entered again. The Bonus
                    // setter above it does not raise "Bonus" itself, so that name is raised below.
                    this.Sum = new decimal?(default(decimal)); 
                    if (CommonCart.IsRaiseItemChangesEnabled)
                    {
                        this.RaisePropertyChanged("Bonus");
                        this.RaisePropertyChanged("FreeBet");
                        this.RaisePropertyChanged("IsFreeBetEnabled");
                    }
                }
            }
        }

        public decimal MaximumBet
        {
            get { return maximumBet; }
            set
            {
                if (maximumBet != value)
                {
                    // The first assignment from zero sets no direction. After that, 100 followed
                    // by 80 gives Down.
                    if (maximumBet != decimal.Zero)
                        this.MaxChange = maximumBet > value ? ChangeDirection.Down : ChangeDirection.Up;
                    maximumBet = value;
                    if (CommonCart.IsRaiseItemChangesEnabled)
                        RaisePropertyChanged("MaximumBet");
                }
            }
        }

        public decimal OverallCoefficientValue
        {
            get { return overallCoefficientValue; }
            set
            {
                // Runs before the field changes, while it is still 0, so FirstCoefficientValue's
                // setter computes None for this first seed.
                if (overallCoefficientValue == decimal.Zero && value != decimal.Zero)
                    FirstCoefficientValue = value;

                if (overallCoefficientValue != value)
                {
                    // A move away from zero starts tracking with None. Later, with first 1.8 and a
                    // change from 1.8 to 2.1, the direction is Up.
                    if (overallCoefficientValue > decimal.Zero)
                    {
                        if (value != FirstCoefficientValue)
                        {
                            CoefficientChange = FirstCoefficientValue > value ? ChangeDirection.Down : ChangeDirection.Up;
                        }
                        else
                            CoefficientChange = ChangeDirection.None;
                    }
                    else
                        CoefficientChange = ChangeDirection.None;

                    // Assigned after the direction logic, because that logic reads the old value.
                    overallCoefficientValue = value;

                    if (CommonCart.IsRaiseItemChangesEnabled)
                        RaisePropertyChanged("PotentialWin");

                    if (CommonCart.IsRaiseItemChangesEnabled)
                        RaisePropertyChanged("OverallCoefficientValue");

                    if (CommonCart.IsRaiseItemChangesEnabled)
                        RaisePropertyChanged("IsCurrentValueEqualsToFirst");
                }
            }
        }

        public ChangeDirection CoefficientChange
        {
            get { return coefficientChange; }
            set
            {
                if (coefficientChange != value)
                {
                    coefficientChange = value;
                    if (CommonCart.IsRaiseItemChangesEnabled)
                        RaisePropertyChanged("CoefficientChange");
                }
            }
        }

        public ChangeDirection MaxChange
        {
            get { return maxChange; }
            // A protected setter, so outside code changes the direction only through MaximumBet or
            // ResetChanges.
            protected set
            {
                if (maxChange != value)
                {
                    maxChange = value;
                    if (CommonCart.IsRaiseItemChangesEnabled)
                        RaisePropertyChanged("MaxChange");
                }
            }
        }

        public decimal PotentialWin
        {
            // For example, a TotalSum of 60 at coefficient 2.5 gives 150.
            get { return TotalSum * OverallCoefficientValue; }
        }

        public Managers.CartManager.CartCheckoutCompletedEventArgs.CartSystemStatus CheckoutError { get; set; }

        public override string ToString()
        {
            // Drops the first eight characters of Name. A non-empty Name shorter than eight
            // characters makes Substring throw ArgumentOutOfRangeException.
            return string.IsNullOrEmpty(Name) ? null : Name.Substring(8);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            // Copying the delegate into a local means an unsubscribe between the null check and
            // the call cannot cause a null invocation. Blank names are dropped.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                if (!string.IsNullOrWhiteSpace(propertyName))
                    handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public void RaiseChanges()
        {
            // With raising disabled, the whole batch is skipped. Stake-related names such as Sum,
            // Bonus and TotalSum are not in this list.
            if (!CommonCart.IsRaiseItemChangesEnabled)
                return;
            this.RaisePropertyChanged("Id");
            this.RaisePropertyChanged("MaximumBet");
            this.RaisePropertyChanged("FirstCoefficientValue");
            this.RaisePropertyChanged("OverallCoefficientValue");
            this.RaisePropertyChanged("Name");
            this.RaisePropertyChanged("IsCurrentValueEqualsToFirst");
            this.RaisePropertyChanged("PotentialWin");
            this.RaisePropertyChanged("CoefficientChange");
            this.RaisePropertyChanged("MaxChange");
            this.RaisePropertyChanged("FreeBet");
            this.RaisePropertyChanged("IsFreeBetEnabled");
            this.RaisePropertyChanged("VariantsCount");
        }
    }
}
