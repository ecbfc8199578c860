namespace GUIAndroid
{
	/// <summary>
	/// The query parameter of the link bcapp://settings/upd that carries the encrypted server list.
	/// </summary>
	public static class CoreConstants
	{
		public const string SIGNATURE_PARAM_UPDATE = "sources";
	}
}
