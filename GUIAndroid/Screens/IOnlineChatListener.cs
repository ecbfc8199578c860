/*
 * Single callback through which an implementer is asked to close the chat dialog.
 */
namespace GUIAndroid.Screens
{
    public interface IOnlineChatListener
    {
        void CloseDialogRequested();
    }
}
