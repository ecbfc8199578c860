namespace Core.DAL
{
	/// <summary>
	/// Names that parse errors are reported under.
	/// </summary>
	public static class GlobalDictionary
	{
		/// <summary>
		/// The HTML content (additional menu page) reply of HtmlContentManager.
		/// </summary>
		public const string LineType = "HtmlContent";
	}
}
