/*
 * Holds the result of an API call that returns keyed new or modified items, deleted ids and a
 * modification timestamp, on top of the base error data. Both collections are created on first
 * read, so callers get an empty collection instead of null even when a constructor was passed
 * null. ApplyChanges and ApplyWebSocketChanges do nothing here and are meant to be overridden.
 * SetIsSnapshot returns the same instance, so it can be chained after construction.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.BL.Managers;
using Core.DL;

namespace Core.BL
{
    /// <summary>
    /// Base class for subclasses storing parsed lists of objects returned by API methods
    /// </summary>    
    [Serializable]
    public class BasePayloadCompletedEventArgs<T> : BaseApiCallCompletedEventArgs
    {
        protected bool isSnapshot;
        private Dictionary<long, T> newOrModifiedItems;
        private List<long> deletedEventsIds;

        public bool IsSnapshot => isSnapshot;

        /// <summary>
        /// Данные полученые из штатного или вебсокетного сообщения  
        /// </summary>
        public Dictionary<long, T> NewOrModifiedItems
        {
            get
            {
                // The new dictionary is stored back into the field, so later reads and additions
                // share one instance.
                return newOrModifiedItems = newOrModifiedItems ?? new Dictionary<long, T>();
            }
            set
            {
                newOrModifiedItems = value;
            }
        }

        /// <summary>
        /// Id удалённых или неактивных событий
        /// </summary>
        public List<long> DeletedEventsIds
        {
            get
            {
                return deletedEventsIds = deletedEventsIds ?? new List<long>();
            }
            set
            {
                deletedEventsIds = value;
            }
        }
        public long HttpModifyDate { get; set; }

        public BasePayloadCompletedEventArgs(CallError callError = null) : base(callError)
        {
        }

        public BasePayloadCompletedEventArgs(Dictionary<long, T> reply, long timestamp, CallError error) : base(error)
        {
            NewOrModifiedItems = reply;
            HttpModifyDate = timestamp;
        }

        public BasePayloadCompletedEventArgs(Dictionary<long, T> reply, List<long> deletedEvents, long timestamp, CallError error) : base(error)
        {
            NewOrModifiedItems = reply;
            DeletedEventsIds = deletedEvents;
            HttpModifyDate = timestamp;
        }

        public virtual async Task ApplyChanges(BasePayloadCompletedEventArgs<T> modifyInfo, CommonCart Cart = null, bool GcCollect = false)
        {
        }

        public virtual async Task ApplyWebSocketChanges(BetsManager.WebSocketMessageReceivedEventArgs WebSocketMessage)
        {
        }

        public virtual BasePayloadCompletedEventArgs<T> SetIsSnapshot(bool isSnapshot)
        {
            // Returns this, so new X(reply, ts, null).SetIsSnapshot(true) yields the built object.
            this.isSnapshot = isSnapshot;
            return this;
        }
    }
}
