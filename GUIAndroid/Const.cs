namespace GUIAndroid
{
	/// <summary>
	/// Tags under which screens put their fragments, so a recreated screen finds the one it has.
	/// </summary>
	public static class Const
	{
		public static class Fragments
		{
			public const string EventsListScreenFragment = "EventsListScreenFragment";
		}
	}
}
