/*
 * Single callback with no arguments that signals password recovery is needed.
 */
namespace GUIAndroid.Screens
{
    public interface IPasswordRecovering
    {
        void OnRecoverNeeded();
    }
}
