using Android.Content;
using Android.Gms.Analytics;
using Android.Gms.Analytics.HitBuilders;
using System;

namespace GUIAndroid
{
    public class GAService
    {
        /// <summary>
        /// Static, so the analytics instance and tracker are shared by every caller and outlive any
        /// one GAService reference.
        /// </summary>
        static Android.Gms.Analytics.GoogleAnalytics GASInstance;
        public string TrackingId = "UA-XXXXXXXXX-X";
        static Tracker Tracker;
        GAService()
        {
        }
        static GAService mGAService;
        /// <summary>
        /// GetGASInstance Is used to make this class a singleton
        /// </summary>
        public static GAService GetGASInstance()
        {
            // The check and assignment are not locked, so two threads calling at once could each
            // create an instance.
            if (mGAService == null)
            {
                mGAService = new GAService();
            }
            return mGAService;
        }
        /// <summary>
        /// Initialize is used to create the tracker Object
        /// </summary>
        public void Initialize(Context AppContext)
        {
            // Uses the application context so the analytics instance is not tied to the lifetime
            // of the Activity that calls Initialize.
            GASInstance = GoogleAnalytics.GetInstance(AppContext.ApplicationContext);
            GASInstance.SetLocalDispatchPeriod(10);
            // Until Initialize runs, Tracker is null and every Track_ method throws inside its
            // try, so nothing is reported.
            Tracker = GASInstance.NewTracker(TrackingId);
        }
        /// <summary>
        /// Track_App_Page is used to track the Activity screen name.
        /// </summary>
        public void Track_App_Page(string PageNameToTrack)
        {
            try
            {
                // The screen name stays set on the shared tracker and is sent with later hits
                // until it is changed.
                Tracker.SetScreenName(PageNameToTrack);
                Tracker.Send((new Android.Gms.Analytics.HitBuilders.ScreenViewBuilder()).Build());
            }
            catch (Exception ex)
            { }
        }
        /// <summary>
        /// Track_App_Event is used to track an event with its category and action.
        /// </summary>
        public void Track_App_Event(string GAEventCategory, string EventToTrack)
        {
            try
            {
                EventBuilder eventBuilder = new EventBuilder();
                eventBuilder.SetCategory(GAEventCategory);
                eventBuilder.SetAction(EventToTrack);
                eventBuilder.SetLabel("Android"); // label string
                Tracker.Send(eventBuilder.Build());
            }
            catch (Exception ex)
            { }
        }
        /// <summary>
        /// Track_App_Exception is used to track a non-fatal exception.
        /// </summary>
        public void Track_App_Exception(Exception ex)
        {
            try
            {
                var GAExceptionBuilder = new ExceptionBuilder();
                // Throws if ex is null; the catch below swallows it and nothing is sent.
                GAExceptionBuilder.SetDescription(ex.Message + " " + "StackTrace" + ex.StackTrace);
                GAExceptionBuilder.SetFatal(false);
                Tracker.Send(GAExceptionBuilder.Build());
            }
            catch (Exception exception)
            { }
        }
        public struct GAEventCategory
        {
            /// <summary>
            /// The empty setters discard assignments, so each category always reads back as its
            /// fixed name.
            /// </summary>
            public static string NetworkFailure { get { return "NetworkFailure"; } set { } }
            public static string ErrorMessage { get { return "ErrorMessage"; } set { } }
            public static string QuickBetDialog { get { return "QuickBetDialog"; } set { } }
            public static string DataFiltering { get { return "DataFiltering"; } set { } }
        }
    }
}
