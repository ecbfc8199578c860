namespace Core.DAL
{
	/// <summary>
	/// Keys of the segments reply read by SegmentsManager (DAL).
	/// </summary>
	public static class CommonKeys
	{
		public const string SEGMENTS = "segments";
		public const string DESCRIPTION = "description";
	}
}
