using System;
using System.Collections.Generic;

namespace Core.BL
{
    /// <summary>
    /// Информация об изменённой коллекции дат лайв событий
    /// </summary>
    public class DatesCollectionChangedEventArgs
    {
        public List<DateTime> DatesCollection { get; protected set; }

        /// <summary>
        /// The list is stored as given, not copied, and may be null.
        /// </summary>
        public DatesCollectionChangedEventArgs(List<DateTime> DatesCollection)
        {
            this.DatesCollection = DatesCollection;
        }
    }
}
