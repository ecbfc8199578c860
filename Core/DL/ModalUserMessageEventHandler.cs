/*
 * Event handler signature taking the sender and a ModalUserMessageEventArgs payload.
 */
namespace Core.DL
{
	public delegate void ModalUserMessageEventHandler(object sender, ModalUserMessageEventArgs args);
}
