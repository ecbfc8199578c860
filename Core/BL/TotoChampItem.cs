/*
 * Groups one championship's matches in a toto draw, keyed by match id; TotoItem walks these
 * dictionaries to total the picks.
 */
#region using

using System;
using System.Collections.Generic;

#endregion

namespace Core.BL
{
    [Serializable]
    public class TotoChampItem : SportEntity
    {
        public long IdSport { get; set; }

        public Dictionary<long, TotoBetItem> BetsList { get; set; }

        public TotoChampItem(long Id)
            : base(Id, null)
        {
            BetsList = new Dictionary<long, TotoBetItem>();
        }
    }
}
