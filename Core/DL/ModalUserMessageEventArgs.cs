/*
 * Carries a title, message text and close flag for a modal user message; each is optional,
 * defaulting to null, null and false.
 */
namespace Core.DL
{
	public class ModalUserMessageEventArgs
	{
		private string _title;
		private string _message;
		private bool _close;

		public string Title { get { return _title; } set { _title = value; } }
		public string Message { get { return _message; } set { _message = value; } }
		public bool Close { get { return _close; } set { _close = value; } }

		public ModalUserMessageEventArgs(string Title = null, string Message = null, bool Close = false)
		{
			this.Title = Title;
			this.Message = Message;
			this.Close = Close;
		}
	}
}
