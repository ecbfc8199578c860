/*
 * Tells the HockeyApp crash manager to send crash reports without asking the user.
 */
using Core.BL.Managers;
using HockeyApp.Android;

namespace GUIAndroid
{
	public class BcCrashManagerListener : CrashManagerListener
	{
		public override bool ShouldAutoUploadCrashes()
		{
			return true;
		}
	}
}
