namespace GUIAndroid.Shared
{
	/// <summary>
	/// Bundle keys of the begin-date filter: the filter names and the one chosen.
	/// </summary>
	public static class Resources
	{
		public const string bkArray = "bkArray";
		public const string bkDefaultItem = "bkDefaultItem";
	}
}
