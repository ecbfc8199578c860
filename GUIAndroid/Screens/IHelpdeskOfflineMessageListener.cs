/*
 * Callback contract notified, without arguments, once a message has been sent.
 */
namespace GUIAndroid.Screens
{
	public interface IHelpdeskOfflineMessageListener
	{
		void MessageHasBeenSent ();
	}
}
