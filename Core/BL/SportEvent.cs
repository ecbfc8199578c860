/*
 * Holds one sporting event's scores, timing, statuses and betting coefficients, with the
 * coefficients kept in a tree of GroupsContainer objects that each hold GroupsRow objects, which
 * in turn hold BetsGroup entries. An event built with a Championship parent adds itself to that
 * parent's Events dictionary, taking a lock on that dictionary first. CopyValuesTo pushes live
 * values and the coefficient dictionaries into an existing event so holders of that object see the
 * update, while Clone builds a new event that is not registered anywhere. ChampionshipHeadsGroup
 * and VisualGroup are small holders of names, ids and order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.BL.Managers;

namespace Core.BL
{
    [Serializable]
    public class SportEvent : SportEntity, ICloneable
    {
        public enum CurrentGivesStatusEnum
        {
            None = 0,
            Ht = 1,
            At = 2
        }

        public long BeginTimeUnixtimestamp { get; set; }
        /// <summary>
        /// number of event on Championship page
        /// </summary>
        public long Number { get; set; }
        
        public string TimeName { get; set; }

        public string Home { get; set; }

        public string Away { get; set; }
        public string Score { get; set; }

        public DateTime ScoreModifyDate { get; set; }

        /// <summary>
        /// Reports the latest of the score, additional-score and intermediate-score modify dates by
        /// comparing ticks; ExtraScoresModifyDate is not included in the comparison.
        /// </summary>
        public DateTime FullScoresModifyDate
        {
            get { return new DateTime(Math.Max(ScoreModifyDate.Ticks,Math.Max(AdditionalScoreModifyDate.Ticks,IntermediateScoresModifyDate.Ticks)));}    
        }

        /// <summary>
        /// Test match
        /// </summary>
        public bool IsTest { get; set; }

        public long ExtrasCount { get; set; }
        public CurrentGivesStatusEnum CurrentGivesStatus { get; set; }

        public enum TimeTypesEnum
        {
            Hidden = 0,
            Calculatable = 1,
            Fixed = 2
        }

        public TimeTypesEnum TimeType { get; set; }
        /// <summary> Current minute of the event
        /// </summary>
        public long CurrentMinute { get; set; }
        public DateTime StartTimeStamp { get; set; }

        /// <summary>
        /// True if TV translation is supported
        /// </summary>
        public bool IsOnline { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// TV channel
        /// </summary>
        public string TvChannel { get; set; }
        public string IntermediateScores { get; set; }
        public DateTime IntermediateScoresModifyDate { get; set; }

        /// <summary> customer id of the partner to get video </summary>
        public long? ShowVideo { get; set; }

        public bool IsExistsInOfflineEvents { get; set; } 

        /// <summary>
        /// Wraps non-blank intermediate scores in parentheses, so "1:0, 0:2" becomes "(1:0, 0:2)";
        /// null, empty or whitespace gives null.
        /// </summary>
        public string IntermediateScoresFormated => string.IsNullOrWhiteSpace(IntermediateScores) ?
            null :
            $"({IntermediateScores})";

        public string AdditionalScore { get; set; }
        public DateTime AdditionalScoreModifyDate { get; set; }

        /// <summary>
        ///Some sports have several additional score groups.Example Handball: [1 Half], [2 Half], Additional, Additional2.
        ///For every group we want to have names and score, so all this is collected in this list.
        ///At the moment we use additional score groups only for Handball.       
        /// </summary>
        public List<ExtraScore> ExtraScores { get; set; }
        public DateTime ExtraScoresModifyDate { get; set; }

        /// <summary>
        /// The getter shifts the stored value by the current zone's minutes minus 180, but the
        /// setter stores the value unshifted. With ZoneTotalMinutes of 120, a stored 15:00 reads
        /// back as 14:00, so a value only round-trips when the zone is 180 minutes.
        /// </summary>
        public DateTime BeginTime
        {
            get { return beginTime.AddMinutes(TimeZoneManager.CurrentTimeZone.ZoneTotalMinutes - 180); }
            set { beginTime = value; }
        }
        public long AdditionalTime { get; set; }
        public string Duration { get; set; }
        public enum EventStatus
        { 
            Running = 0, 
            Paused = 12, 
            Finished = 10, 
            BetsPaused = 11
        } 
        public EventStatus Status { get; set; }
        
        /// <summary>
        /// Raw begin time as set through BeginTime, before any zone shift; Clone copies this field
        /// directly so the shift is not applied twice.
        /// </summary>
        private DateTime beginTime;

        public enum EventBettingStatus
        {
            Active = 0,
            Suspended = 1,
            WaitingForEventPause = 2,
            Finished = 3
        }
        /// <summary>
        /// Uses Home alone when Away is blank, otherwise joins them with a space, so "A" and "B"
        /// give "A B".
        /// </summary>
        public string Name => string.IsNullOrWhiteSpace(Away) ? Home : $"{Home} {Away}";

        public EventBettingStatus BettingStatus { get; set; }
        public string StatLink { get; set; }

        [Serializable]
        public class GroupsRow
        {
            public Dictionary<string, BetsGroup> Groups;

            /// <summary>
            /// When a parent is given, the row adds itself to the parent's Rows under its id after
            /// its fields are set. Dictionary.Add throws on a duplicate id, leaving a built row
            /// that the container does not hold.
            /// </summary>
            public GroupsRow(string id, string name, long order, long idTemplate, long? numPer = null, GroupsContainer parent = null)
            {
                Id = id;
                Parent = parent;
                Order = order;
                Name = name;
                IdTemplate = idTemplate;
                NumPer = numPer;
                Groups = new Dictionary<string, BetsGroup>();
                if (Parent != null)
                    Parent.Rows.Add(id, this);
            }

            public string Id { get; set; }
            public string Name { get; set; }
            public GroupsContainer Parent;

            public long Order { get; set; }
            public long LocalOrder { get; set; }
            long? numPer;
            public long? NumPer
            {
                get
                {
                    return numPer;
                }
                // Stores 0 as null, so setting 0 reads back as null.
                set
                {
                    numPer = (value == 0) ? null : value;
                }
            }
            public long IdTemplate { get; set; }
            /// <summary>
            /// Bet group and handicap group of the row; a row without them has 0.
            /// </summary>
            public long GroupID { get; set; }
            public decimal HandicapGroupID { get; set; }

            /// <summary>
            /// True when no group in the row is undeleted, which includes a row with no groups at
            /// all.
            /// </summary>
            public bool IsDeleted
            {
                get
                {
                    return Groups.Values.Count(a => !a.IsDeleted) < 1;
                }
            }
        }


        [Serializable]
        public class GroupsContainer
        {
            public GroupsContainer(long id, string name, long order, SportEvent parent)
            {
                Id = id;
                Parent  = parent;
                Order = order;
                Name = name;
                Rows = new Dictionary<string, GroupsRow>();
                IsTabular = false;
                VisualGroupIdsList = new List<long>();
            }

            public string Name;
            public long LocalOrder { get; set; }
            public long Order;
            public long Id;
            public long SubEvId { get; set; }
            public bool IsTabular { get; set; }
            public List<long> VisualGroupIdsList { get; set; }

            public Dictionary<string, GroupsRow> Rows;
            public SportEvent Parent;

            /// <summary>
            /// A container counts as deleted when none of its rows is undeleted, so an empty
            /// container or one whose rows hold only deleted groups reports true.
            /// </summary>
            public bool IsDeleted 
            { 
                get
                {
                    return Rows.Values.Count(a => !a.IsDeleted) < 1;
                }
            }

            public override string ToString()
            {
                return $"ID : {Id} Name : {Name}";    
            }
        
        }

        /// <summary>
        /// Groups indexed by SubEvent IDs
        /// </summary>
        public Dictionary<long, GroupsContainer> MainCoefficients { get; set; }
        /// <summary>
        /// Groups indexed by SubEvent IDs
        /// </summary>
        public Dictionary<long, GroupsContainer> ExtraCoefficients { get; set; }

        /// <summary>
        /// Sets IsOdinarsOnly to false, gives the coefficient dictionaries and ExtraScores empty
        /// instances, and then registers the event with the parent when one is given. The lock
        /// guards the parent's Events dictionary while adding, and Add throws if another event with
        /// the same Id is already there.
        /// </summary>
        void Register(Championship parent)
        {
            IsOdinarsOnly = false;
            MainCoefficients = new Dictionary<long, GroupsContainer>();
            ExtraCoefficients = new Dictionary<long, GroupsContainer>();
            ExtraScores = new List<ExtraScore>();
            if (parent == null)
                return;
            lock (parent.Events)
                parent.Events.Add(Id, this);
        }
        /// <summary>
        /// True if BetDescription does not support Ordinars on this sport. Only Maximizer combinations allowed
        /// </summary>
        public bool IsOdinarsOnly { get; set; }

        /// <summary>
        /// Does not call Register, so MainCoefficients, ExtraCoefficients and ExtraScores stay null
        /// on events built this way.
        /// </summary>
        public SportEvent()
            : base(0, null)
        { }

        /// <summary>
        /// Register runs before Home and Away are assigned, so the event is already in the parent's
        /// Events while those two are still unset.
        /// </summary>
        public SportEvent(long id, string home, string away, Championship parent = null)
            : base(id, parent)
        {
            Register(parent);
            Home = home;
            Away = away;
        }


        /// <summary>
        /// Shallow Clone
        /// </summary>
        public object Clone()
        {
            // Passes no parent, so the clone is not added to any championship and gets new empty
            // coefficient dictionaries and ExtraScores. Fields not listed here, such as
            // CurrentMinute, IsOnline and the modify dates, keep their defaults.
            return new SportEvent(Id, Home, Away)
                   {
                       Comment = Comment,
                       Number = Number,
                       Order = Order,
                       NumSort = NumSort,
                       Score = Score,
                       IntermediateScores = IntermediateScores,
                       AdditionalScore = AdditionalScore,
                       AdditionalTime = AdditionalTime,
                       beginTime = beginTime,
                       Status = Status,
                       BettingStatus = BettingStatus,
                       TvChannel = TvChannel,
                   };

        }

		/// <summary>
		/// Copies the values that change during the match and the odds into target, which stays the
		/// same object for whoever holds it.
		/// </summary>
		public void CopyValuesTo(SportEvent target)
		{
			// Only values that change during play are copied. Home, Away, Number, begin time and
			// all modify dates are left as they are on target.
			target.Score = Score;
			target.IntermediateScores = IntermediateScores;
			target.AdditionalScore = AdditionalScore;
			target.AdditionalTime = AdditionalTime;
			target.CurrentMinute = CurrentMinute;
			target.TimeType = TimeType;
			target.Comment = Comment;
			target.TvChannel = TvChannel;
			target.IsOnline = IsOnline;
			target.Status = Status;
			target.BettingStatus = BettingStatus;
			// Assigns the same dictionary instances, so afterwards both events share one set of
			// coefficient groups and a change through either is seen by both.
			target.MainCoefficients = MainCoefficients;
			target.ExtraCoefficients = ExtraCoefficients;
		}

        /// <summary>
        /// Equality depends only on Id, so two events with different scores or names but the same
        /// Id compare equal, and instances of derived types can match as well.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is SportEvent && (obj as SportEvent).Id == Id;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("Id: {0} Name: {1}", Id, Name);
        }

        public long NumSort { get; set; }

    }

    /// <summary>
    /// Maps head items and group names by string keys; both dictionaries start empty from the
    /// constructor.
    /// </summary>
    public class ChampionshipHeadsGroup
    {
        public string Id { get; set; } 
        public string Name { get; set; } 
        public Dictionary<string, HeadItem> Items { get; set; } 
        public Dictionary<string, string> GroupNames { get; set; } 

        public class HeadItem
        {
            public string Name { get; set; } 
            public BetCoefficient.ValueType ItemType { get; set; }

            public HeadItem(string name, BetCoefficient.ValueType itemType)
            {
                Name = name;
                ItemType = itemType;
            }
        }

        public ChampionshipHeadsGroup(string id, string name)
        {
            Id = id;
            Name = name;
            Items = new Dictionary<string, HeadItem>();
            GroupNames = new Dictionary<string, string>();
        }
    }

    /// <summary>
    /// Id, Title and Order can only be set through the constructor or by derived types.
    /// </summary>
    [Serializable]
    public class VisualGroup
    {
        public long Id { get; protected set; }
        public string Title { get; protected set; }
        public long Order { get; protected set; }

        public VisualGroup(long Id, string Title, long Order)
        {
            this.Id = Id;
            this.Title = Title;
            this.Order = Order;
        }
    }
}
