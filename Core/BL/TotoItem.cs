/*
 * Models a toto draw: its pool, jackpot, status and type, the championships with their matches,
 * and the win table. CalculateMinBet combines the pick flags of every TotoBetItem in BetChampsList
 * into SelectedVariantsCount and MinBet. Each match calls it on every pick change, and the
 * BaseMinBet setter calls it too. Bound setters raise PropertyChanged only on a real change.
 * RandomChoice and ClearChoice rewrite picks across all matches, and each changed flag triggers
 * its own recalculation.
 */
#region using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Core.BL.Managers;
using fastJSON;

#endregion

namespace Core.BL
{
    [Serializable]
    public class TotoItem : SportEntity, INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        private DateTime date;

        public DateTime Date
        {
            // Same shift as on a match: the stored time plus ZoneTotalMinutes minus 180, evaluated
            // on each read.
            get { return date.AddMinutes(TimeZoneManager.CurrentTimeZone.ZoneTotalMinutes - 180); }
            set { date = value; }
        }

        public decimal Pool { get; set; }
        public decimal Jackpot { get; set; }
        public JackpotTypeEnum JackpotType { get; set; }
        public long BetsCount { get; set; }
        public long VariantsCount { get; set; }
        public TotoStatus Status { get; set; }
        public TotoType Type { get; set; }

        protected TotoTypeId typeId;

        public TotoTypeId TypeId
        {
            get { return typeId; }
            set
            {
                if (typeId != value)
                {
                    typeId = value;

                    // IdSport has a protected setter and is derived here, so TypeId is how it
                    // changes: Hockey gives 7, and Football or any other value gives 1. Four
                    // notifications follow, so that bindings on the id, the sport and its name all
                    // refresh.
                    IdSport = TypeId == TotoTypeId.Hockey ? 7 : 1;

                    RaisePropertyChanged(JSONParameterNames.TotoTypeId_JSON);
                    RaisePropertyChanged(JSONParameterNames.TypeId_JSON);
                    RaisePropertyChanged(JSONParameterNames.IdSport_JSON);
                    RaisePropertyChanged(JSONParameterNames.SportName_JSON);
                }
            }
        }

        public enum TotoStatus
        {
            Current = 1,
            /// <summary>
            /// Archive takes the implicit value 2.
            /// </summary>
            Archive
        };

        public enum TotoTypeId
        {
            Football = 5,
            /// <summary>
            /// Hockey takes the implicit value 6, following Football's 5.
            /// </summary>
            Hockey
        };

        public enum JackpotTypeEnum
        {
            Calculated = 0,
            NonCalculated = 1,
            Intermediate = 2
        };

        public enum TotoType
        {
            Common = 1,
            Super = 2
        };


        public string Hash { get; set; }
        public long VjStatus { get; set; }

        public void RaisePropertyChanged(string propertyName)
        {
            // With no subscribers, raising is a no-op; TypeId uses this helper, while the other
            // setters test the event inline.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        private decimal minBet;

        public decimal MinBet
        {
            get { return minBet; }
            set
            {
                if (minBet != value)
                {
                    minBet = value;

                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs(JSONParameterNames.MinBet_JSON));
                    }
                }
            }
        }

        private decimal betSum;

        public decimal BetSum
        {
            get { return betSum; }
            set
            {
                if (betSum != value)
                {
                    betSum = value;

                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs(JSONParameterNames.BetSum_JSON));
                    }
                }
            }
        }

        private int selectedVariantsCount;

        public int SelectedVariantsCount
        {
            get { return selectedVariantsCount; }
            set
            {
                if (selectedVariantsCount != value)
                {
                    selectedVariantsCount = value;

                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs(JSONParameterNames.SelectedVariantsCount_JSON));
                    }
                }
            }
        }


        private decimal baseMinBet;
        public decimal BaseMinBet
        {
            get { return baseMinBet; }
            set
            {
                if (baseMinBet != value)
                {
                    baseMinBet = value;

                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs(JSONParameterNames.BaseMinBet_JSON));
                    }

                    // The recalculation runs after the base's own notification, so subscribers see
                    // BaseMinBet change before MinBet.
                    CalculateMinBet();
                }
            }
        }

        public Dictionary<long, TotoChampItem> BetChampsList { get; set; }
        public List<WinList> TotoWinList { get; set; }

        /// <summary>
        /// One row of the win table, holding plain data with no logic.
        /// </summary>
        [Serializable]
        public class WinList
        {
            public long EventsCount { get; set; }
            public decimal Sum { get; set; }
            public long BetsCount { get; set; }
            public decimal BetSum { get; set; }
            public decimal PayPerRub { get; set; }
        }

        public long IdSport { get; protected set; }

        public TotoItem(long Id)
            : base(Id, null)
        {
            BetChampsList = new Dictionary<long, TotoChampItem>();
            TotoWinList = new List<WinList>();
        }

        public override bool Equals(object obj)
        {
            // Equality rests only on Id, so two instances with the same Id compare equal whatever
            // their other values.
            return (obj is TotoItem) ? (obj as TotoItem).Id == Id : false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public void RandomChoice()
        {
            // Each match is cleared and then given exactly one outcome, since Next(0, 3) yields 0,
            // 1 or 2. Every flag that actually changes recalculates through the match, so totals
            // are recomputed several times per match.
            Random random = new Random();

            foreach (TotoChampItem Champ in BetChampsList.Values)
            {
                foreach (TotoBetItem Bet in Champ.BetsList.Values)
                {
                    Bet.IsFirstChecked = false;
                    Bet.IsDrawChecked = false;
                    Bet.IsSecondChecked = false;

                    var betVariant = random.Next(0, 3);

                    switch (betVariant)
                    {
                        case 0:
                        {
                            Bet.IsFirstChecked = true;
                            break;
                        }
                        case 1:
                        {
                            Bet.IsDrawChecked = true;
                            break;
                        }
                        case 2:
                        {
                            Bet.IsSecondChecked = true;
                            break;
                        }
                    }
                }
            }
        }

        public void ClearChoice()
        {
            // Only flags that were set fire events. If any were set, the last recalculation leaves
            // SelectedVariantsCount at 0 and MinBet at BaseMinBet rounded up to hundredths.
            foreach (TotoChampItem Champ in BetChampsList.Values)
            {
                foreach (TotoBetItem Bet in Champ.BetsList.Values)
                {
                    Bet.IsFirstChecked = false;
                    Bet.IsDrawChecked = false;
                    Bet.IsSecondChecked = false;
                }
            }
        }

        public void CalculateMinBet()
        {
            if (BetChampsList == null)
            {
                // With no championship dictionary there is nothing to multiply, so MinBet takes
                // BaseMinBet unrounded.
                MinBet = BaseMinBet;
                return;
            }

            // The multiplicity is the product of the pick counts per match, skipping matches with
            // no pick rather than multiplying by zero. For example, picks of 1, 2 and 3 outcomes
            // on three matches give 1*2*3 = 6.
            long variantsMultiplicity = 1;
            var bets = BetChampsList.Values
                                    .SelectMany(a => a.BetsList.Values)
                                    .ToList();

            int selectedVariants = 0;

            foreach (var item in bets)
            {
                int firstSelected = item.IsFirstChecked ? 1 : 0;
                int drawSelected = item.IsDrawChecked ? 1 : 0;
                int secondSelected = item.IsSecondChecked ? 1 : 0;

                int variantsCount = firstSelected + drawSelected + secondSelected;

                if (variantsCount > 0)
                {
                    variantsMultiplicity *= variantsCount;
                    // This sum only serves as the non-zero test below; the reported count is the
                    // product.
                    selectedVariants += variantsCount;
                }
            }

            // The count is reported only when every match has at least one pick; otherwise it is 0.
            SelectedVariantsCount = (selectedVariants > 0 && bets.All(b => b.IsFirstChecked || b.IsDrawChecked || b.IsSecondChecked)) ? (int)variantsMultiplicity : 0;

            // Rounds up to whole hundredths: BaseMinBet 0.333 with multiplicity 2 gives 66.6,
            // ceiling 67, so MinBet is 0.67. It is set even when some matches have no pick, using
            // only the matches that have picks.
            MinBet = decimal.Ceiling(BaseMinBet * variantsMultiplicity * 100) / 100.0m;
        }
    }
}
