namespace GUIAndroid
{
	/// <summary>
	/// Local-settings keys of the app update: the version code the server offers and the one the
	/// user has to install, the same keys PeriodicTasksService stores the latest and the minimal
	/// version under.
	/// </summary>
	public static class SettingsKeys
	{
		public const string BCM_UPDATE__AVAILABLE_VERSION_CODE = GUIAndroidService.PeriodicTasksService.EXTRA_LATEST_VERSION_NUMBER;
		public const string USER_UPDATE__AVAILABLE_VERSION_CODE = GUIAndroidService.PeriodicTasksService.EXTRA_MINIMAL_VERSION_NUMBER;
	}
}
