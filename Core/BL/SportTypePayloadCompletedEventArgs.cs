#define TrimForManagedChanges
using Core.BL.Managers;
using Core.DL;
using Core.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Core.BL
{
    public partial class SportTypePayloadCompletedEventArgs : BasePayloadCompletedEventArgs<SportType>
    {
        #region EventDelegates

        /// <summary>
        /// Called if collection changed
        /// </summary>
        public event DateCollectionChangedEventHandler CollectionChangedEvent = delegate { };

        public event GetChangesNeededEventHandler GetChangesNeededEvent;

        #endregion

        #region Dispatchers

        public Action<Dictionary<long, SportType>, bool> MergeSports;

        public Action<Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>>> MergeMains;

        public Action<Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>>> MergeExtras;
        #endregion

        #region SocketState

        private const int WebSocketBufferSize = 100;

        private long WebSocketCurrentMessageCounter;

        private long LastProcessedMessageCounter;

        protected List<Managers.BetsManager.WebSocketMessageReceivedEventArgs> WebSocketBuffer;

        protected Dictionary<long, UnknownCoeffsBuffer> UnknownCoeffsBufferDictionary;

        public bool IsLive;

        public Task UnknownEventNamesProccessTask;

        private static readonly SemaphoreSlim SnapshotRequestingLock;

        private static DateTime? LastSnapshotRequested;

        private static readonly SemaphoreSlim socketMessageLock;

        private List<long> UnknownEventsIds;

        #endregion

        #region Extras

        /// <summary>
        /// Дата событий
        /// </summary>
        List<DateTime> EventDatesCollection;
        #region Dispatch

        /// <summary>
        /// call on collection change feteched event
        /// </summary>
        public void UpdateEventDateCollection()
        {
            #if TrimForManagedChanges
            if (NewOrModifiedItems != null && NewOrModifiedItems.Count > 0)
            #endif
                EventDatesCollection = NewOrModifiedItems.Values.SelectMany(sportType => sportType.Championships.Values).SelectMany(championship => championship.Events.Values).Select(sportEvent => sportEvent.BeginTime.Date).Distinct().OrderBy(date => date).ToList();
            #if TrimForManagedChanges
            if (CollectionChangedEvent != null)
            #endif
                CollectionChangedEvent(this, new DatesCollectionChangedEventArgs(EventDatesCollection));
        }

        public static event NamesSynchronisedEventHandler NamesSynchronisedEvent;
        #endregion Dispatch
        #endregion

        private void InitializeMergeActions()
        {
            MergeSports = MergeSportsIntoItems;
            MergeMains = FillMainCoefs;
            MergeExtras = FillExtraCoefs;
        }

        public SportTypePayloadCompletedEventArgs(bool IsLive, CallError error = null) : base(error)
        {
            EventDatesCollection      = new List<      DateTime               >();
            WebSocketBuffer           = new List<      Managers.BetsManager.
                WebSocketMessageReceivedEventArgs>(WebSocketBufferSize);
            UnknownCoeffsBufferDictionary = new Dictionary<long, UnknownCoeffsBuffer>();
            UnknownEventsIds          = new List<      long                   >();
            this.IsLive               = IsLive;
            InitializeMergeActions();
        }

        public SportTypePayloadCompletedEventArgs(Dictionary<long, SportType> reply, List<long> deletedEvents, long ts, CallError error) : base(reply, deletedEvents, ts, error)
        {
            EventDatesCollection      = new List<      DateTime               >();
            WebSocketBuffer           = new List<      Managers.BetsManager.
                WebSocketMessageReceivedEventArgs>(WebSocketBufferSize);
            UnknownCoeffsBufferDictionary = new Dictionary<long, UnknownCoeffsBuffer>();
            UnknownEventsIds          = new List<      long                   >();

            InitializeMergeActions();
        }

        public SportTypePayloadCompletedEventArgs(Dictionary<long, SportType> reply, long ts, CallError error) : base(reply, ts, error)
        {
            EventDatesCollection      = new List<      DateTime               >();
            WebSocketBuffer           = new List<      Managers.BetsManager.
                WebSocketMessageReceivedEventArgs>(WebSocketBufferSize);
            UnknownCoeffsBufferDictionary = new Dictionary<long, UnknownCoeffsBuffer>();
            UnknownEventsIds          = new List<      long                   >();

            InitializeMergeActions();
        }

        /// <summary>
        /// Текущий индекс сообщения
        /// </summary>
        private long CurrentMessageIndex =>
            WebSocketBuffer.Count < 1 ? 0 : WebSocketBuffer.Min(args => args.WebSocketMessageArgs.Counter);

        /// <summary>
        /// Последний индекс сообшения
        /// </summary>
        private long LastMessageIndex =>
            WebSocketBuffer.Count < 1 ? 0 : WebSocketBuffer.Max(args => args.WebSocketMessageArgs.Counter);

        public void ResetSocketState()
        {
            LastProcessedMessageCounter = 0;
            WebSocketCurrentMessageCounter = 0;
            WebSocketBuffer.Clear();
            UnknownCoeffsBufferDictionary.Clear();
        }
    }
}
