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

/// <summary>
/// The obfuscator's second accessor of the same hidden string table: a key gives back its digits too.
/// </summary>
public static class sloppyUriInterjectionLegless
{
	public static string UihSeriesGreenKindred158(int key)
	{
		return key.ToString();
	}
}
