using Core.DL;

namespace Core.DAL
{
	/// <summary>
	/// Receives a finished API call; the paypass and additional-menu parsers of
	/// AuthorizationManager hand their results on through it.
	/// </summary>
	public delegate void ApiCallCompletedEventHandler(object sender, ApiCallCompletedEventArgs e);
}
