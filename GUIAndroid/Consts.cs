namespace GUIAndroid
{
	/// <summary>
	/// Keys shared by the checkout service and the screens: the result flag of a checkout broadcast
	/// and the cache key of the events calendar.
	/// </summary>
	public static class Consts
	{
		public const string ResultSuccessExtra = "RESULT_SUCCESS";
		public const string EVENTS_CACHE_KEY = "EventsCalendarSportTypes";
	}
}
