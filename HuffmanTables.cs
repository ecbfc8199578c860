/// <summary>
/// The literal/length tree and the distance tree that one compressed block is decoded with.
/// </summary>
internal sealed class HuffmanTables
{
	internal HuffmanNode LiteralTree;

	internal HuffmanNode DistanceTree;
}
