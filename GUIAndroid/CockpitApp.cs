namespace GUIAndroid
{
	/// <summary>
	/// Local-settings keys of an update the user has put off: whether one is put off, and its
	/// version, address and release notes.
	/// </summary>
	public static class CockpitApp
	{
		public const string CONST_SKIP_UPDATE = "SkipUpdate";
		public const string CONST_UPDATE_VERSION = "SkippedUpdateVersion";
		public const string CONST_UPDATE_URL = "SkippedUpdateUrl";
		public const string CONST_UPDATE_NOTES = "SkippedUpdateNotes";
	}
}
