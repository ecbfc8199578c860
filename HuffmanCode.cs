/// <summary>
/// Holds one symbol's code and its bit length; dynamic decoding sets only Length.
/// </summary>
internal struct HuffmanCode
{
	public int Code;

	public int Length;
}
