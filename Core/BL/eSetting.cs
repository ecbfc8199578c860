namespace Core.BL
{
	/// <summary>
	/// Keys of the app settings (SettingsManager.IsSettingEnabled) that the bet slips read.
	/// </summary>
	public static class eSetting
	{
		/// <summary>
		/// The live slip asks the user to agree to changed odds before checkout.
		/// </summary>
		public const string AgreeConfirmLive = "AgreeConfirmLive";
		/// <summary>
		/// The pre-match slip asks the user to agree to changed odds before checkout.
		/// </summary>
		public const string AgreeConfirmPrematch = "AgreeConfirmPrematch";
	}
}
