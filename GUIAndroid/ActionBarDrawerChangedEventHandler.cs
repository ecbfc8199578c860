/*
 * Event handler signature receiving the sender and an ActionBarDrawerEventArgs payload.
 */
namespace GUIAndroid
{
	public delegate void ActionBarDrawerChangedEventHandler(object s, ActionBarDrawerEventArgs e);
}
