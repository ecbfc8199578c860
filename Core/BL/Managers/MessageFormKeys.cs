namespace Core.BL.Managers
{
	/// <summary>
	/// Codes of BL errors shown to the user; UserIsNotAuthorized is the BL code 0 that every manager
	/// returns when no one is signed in.
	/// </summary>
	public enum MessageFormKeys
	{
		UserIsNotAuthorized = 0
	}
}
