namespace Core.Resources
{
	/// <summary>
	/// Texts and keys the screens use by name.
	/// </summary>
	public static partial class Strings
	{
	}
}
