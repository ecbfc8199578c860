namespace GUIAndroid
{
	/// <summary>
	/// Sections of the cache (CachingManager) that the live screens keep their data under.
	/// </summary>
	public static class CachingData
	{
		/// <summary>The live sport types of the sport type selection.</summary>
		public const string SCOREBOARD_SPORTTYPES = "scoreboard_sporttypes";
	}
}
