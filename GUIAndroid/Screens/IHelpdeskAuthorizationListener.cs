/*
 * Callback contract with a single parameterless notice that authorization has completed.
 */
namespace GUIAndroid.Screens
{
	public interface IHelpdeskAuthorizationListener
	{
		void AuthorizationCompleted ();
	}
}
