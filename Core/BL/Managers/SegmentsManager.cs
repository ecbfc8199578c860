/*
 * Keeps the segment list and the active segment as shared static state, and decides which sections
 * the active segment may use. IsSectionAllowed looks up the active segment's Id in a fixed map of
 * segment ids to AllowedSections flags. It then tests the requested flags against that entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.DL;

namespace Core.BL.Managers
{
    public static class SegmentsManager
    {
        public class SyncronizeSegmentsCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public string Description { get; set; }
            public List<Segment> Segments { get; set; }
            public SyncronizeSegmentsCompletedEventArgs(List<Segment> segments, string Description, CallError error) : base(error)
            {
                Segments = segments;
                this.Description = Description;
            }
        }       

        #region  Segments
        public const long SEGMENT_ID_DUMMY = 0;
        public const long SEGMENT_ID_NETWORK = 1;
        public const long SEGMENT_ID_BL = 2;
        public const long SEGMENT_ID_CUPIS = 3;

        [Flags]
        public enum AllowedSections
        {
            None = 0,
            Toto = 0b01,
            Cart = 0b10,
            /// <summary>
            /// LiveCart is 0b11, the union of Toto and Cart, so a segment mapped to it passes
            /// checks for Toto, Cart or both.
            /// </summary>
            LiveCart = 0b11,
            HybridCart = 0b100,          
        }

        private static Dictionary<long, AllowedSections> allowedSections = new Dictionary<long, AllowedSections>
        {
            { SEGMENT_ID_DUMMY, AllowedSections.None }, { SEGMENT_ID_NETWORK, AllowedSections.LiveCart }, { SEGMENT_ID_BL, AllowedSections.LiveCart }, { SEGMENT_ID_CUPIS, AllowedSections.Toto | AllowedSections.Cart | AllowedSections.HybridCart }
        };
        public static bool IsSectionAllowed(AllowedSections requestingSections)
        {
            // HasFlag needs every requested bit, and ids missing from the map give false. For
            // example, Toto|HybridCart against LiveCart fails because bit 0b100 is absent.
            return allowedSections.ContainsKey(ActiveSegment.Id) && allowedSections[ActiveSegment.Id].HasFlag(requestingSections);
        }

        public delegate void ActiveSegmentChangedEventHandler(Segment ActiveSegment);
        /// <summary>
        /// The empty handler lets the event be raised without a null check.
        /// </summary>
        public static event ActiveSegmentChangedEventHandler ActiveSegmentChangedEvent = delegate { };

        private static List<Segment> _segments = new List<Segment>();
        public static List<Segment> Segments
        {
            get
            {
                // Returns a new list on each call, so callers cannot add or remove entries in the
                // stored list.
                return _segments.ToList();
            }
        }

        private static Segment dummySegment = new Segment(SEGMENT_ID_CUPIS, "", null);

        private static Segment _activeSegment = dummySegment;
        public static Segment ActiveSegment 
        {
            get
            {
                return _activeSegment;
            }
        }
        #endregion       
    }
}
