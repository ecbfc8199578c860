/*
 * Represents one match in a toto draw: its outcome probabilities, team and championship ids, and
 * the three pick flags a user toggles. Each pick setter stores a new value only when it differs
 * from the current one. It then raises PropertyChanged under a name from JSONParameterNames and
 * asks the owning TotoItem to recompute its minimum bet, so each selection change flows straight
 * into the parent's totals.
 */
#region using

using System;
using System.ComponentModel;
using Core.BL.Managers;
using fastJSON;

#endregion

namespace Core.BL
{

    [Serializable]
    public class TotoBetItem : INotifyPropertyChanged
    {
        public long Id { get; set; }

        /// <summary>
        /// The event's backing field is excluded from serialization, so subscribed handlers are not
        /// carried along when the item is serialized.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        private DateTime date;

        public DateTime Date
        {
            // Each read shifts the stored time by ZoneTotalMinutes minus 180 minutes, while the
            // setter stores what it is given. For example, a ZoneTotalMinutes of 240 adds 60
            // minutes, and 180 leaves the time unchanged.
            get { return date.AddMinutes(TimeZoneManager.CurrentTimeZone.ZoneTotalMinutes - 180); }
            set { date = value; }
        }

        public string EventTitle { get; set; }

        public string ChampName { get; set; }

        public double PWinFirst { get; set; }
        public double PWinDraw { get; set; }
        public double PWinSecond { get; set; }

        public double PFirst { get; set; }
        public double PDraw { get; set; }
        public double PSecond { get; set; }

        public long Win { get; set; }
        public long IdSport { get; set; }
        public long IdChamp { get; set; }
        public long IdBetLine { get; set; }

        public long IdFirstTeam { get; set; }
        public long IdSecondTeam { get; set; }

        public long Order { get; set; }

        public string Score { get; set; }

        public string StatLink
        {
            // Built on every read by formatting the template with IdChamp, IdFirstTeam,
            // IdSecondTeam and Id as arguments 0 to 3, so it follows any change to those ids.
            get { return string.Format(JSONParameterNames.TotoStatLink_JSON, IdChamp, IdFirstTeam, IdSecondTeam, Id); }
        }

        public TotoItem Parent { get; set; }

        private bool isFirstChecked;
        public bool IsFirstChecked
        {
            get { return isFirstChecked; }
            set
            {
                // Only a real change notifies and recalculates; assigning the current value does
                // nothing.
                var tmp = IsFirstChecked;
                if (tmp != value)
                {
                    isFirstChecked = value;

                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs(JSONParameterNames.IsFirstChecked_JSON));
                    }

                    if (Parent != null)
                    {
                        // Recalculation runs after the notification and only when a parent is
                        // attached.
                        Parent.CalculateMinBet();
                    }
                }
            }
        }


        private bool isSecondChecked;
        public bool IsSecondChecked
        {
            get { return isSecondChecked; }
            set
            {
                var tmp = isSecondChecked;
                if (tmp != value)
                {
                    isSecondChecked = value;

                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs(JSONParameterNames.IsSecondChecked_JSON));

                    }
                    if (Parent != null)
                    {
                        Parent.CalculateMinBet();
                    }
                }
            }
        }


        private bool isDrawChecked;
        public bool IsDrawChecked
        {
            get { return isDrawChecked; }
            set
            {
                var tmp = isDrawChecked;
                if (tmp != value)
                {
                    isDrawChecked = value;

                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs(JSONParameterNames.IsDrawChecked_JSON));
                    }

                    if (Parent != null)
                    {
                        Parent.CalculateMinBet();
                    }
                }
            }
        }

        /// <summary>
        /// Parent may be null; the item then raises pick events but updates no totals.
        /// </summary>
        public TotoBetItem(long Id, TotoItem Parent)
        {
            this.Id = Id;
            this.Parent = Parent;
        }
    }
}
