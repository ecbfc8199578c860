namespace Core.DAL
{
	/// <summary>
	/// Keys of the paypass and additional-menu-page replies read by AuthorizationManager (DAL), and
	/// the layout of the paypass reset date.
	/// </summary>
	public static class LibraryStrings
	{
		public const string Json_activity = "activity";
		public const string Json_key = "key";
		public const string Json_date = "date";
		public const string Json_id = "id";
		public const string Json_description = "description";

		/// <summary>
		/// Day, month, year, hours, minutes, seconds; read with the invariant culture.
		/// </summary>
		public const string TimeToStringFormat_ddMMyyyyHHmmss = "dd.MM.yyyy HH:mm:ss";
	}
}
