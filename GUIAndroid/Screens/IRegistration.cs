/*
 * Paired callbacks: one asks for registration with an optional, nullable id, and one reports
 * completion.
 */
namespace GUIAndroid.Screens
{
    public interface IRegistration
    {
        void OnRegistrationNeeded(long? id);
        void RegistrationDone();
    }
}
