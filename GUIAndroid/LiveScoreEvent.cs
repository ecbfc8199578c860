namespace GUIAndroid
{
	/// <summary>
	/// The events of the line lists as the cache holds them.
	/// </summary>
	public static class LiveScoreEvent
	{
		/// <summary>The cache section of the event lists' sport types.</summary>
		public const string CACHING_EVENT_KEY = "live_score_events";
	}
}
