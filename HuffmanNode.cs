/// <summary>
/// Decoding tree node: bit 1 follows One, bit 0 follows Zero, until a leaf gives Symbol.
/// </summary>
internal sealed class HuffmanNode
{
	internal bool IsLeaf;

	internal ushort Symbol;

	internal HuffmanNode Zero;

	internal HuffmanNode One;
}
