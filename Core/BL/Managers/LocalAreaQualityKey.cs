namespace Core.BL.Managers
{
	/// <summary>
	/// Keys of the app settings (SettingsManager.IsSettingEnabled) that tell CartManager to merge a
	/// reply into the slip it holds instead of replacing that slip.
	/// </summary>
	public static class LocalAreaQualityKey
	{
		/// <summary>
		/// Merge replies into the live slip.
		/// </summary>
		public const string MinimizedModeEnabled = "MinimizedModeEnabled";
		/// <summary>
		/// Merge replies into the pre-match slip.
		/// </summary>
		public const string TiledModeEnabled = "TiledModeEnabled";
	}
}
