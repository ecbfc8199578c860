namespace Core.DAL
{
	/// <summary>
	/// Keys of the HTML content reply read by HtmlContentManager (DAL).
	/// </summary>
	public static class WebSocketResponseFields
	{
		public const string html = "html";
		public const string title = "title";
		public const string useragent = "useragent";
	}
}
