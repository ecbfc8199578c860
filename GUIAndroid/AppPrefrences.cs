namespace GUIAndroid
{
	/// <summary>
	/// The app's preference keys.
	/// </summary>
	public static class AppPrefrences
	{
		public static class Keys
		{
			/// <summary>
			/// Whether a checkout goes through when a coefficient changed.
			/// </summary>
			public const string IsConfirmCoeffChange = "IsConfirmCoeffChange";
		}
	}
}
