/// <summary>
/// Placeholder for the obfuscator's hidden string table, whose text is not in the tree (see README.md):
/// a key gives back its own decimal digits, so keys stay distinct.
/// </summary>
public static class i
{
	public static string a(int key)
	{
		return key.ToString();
	}
}
