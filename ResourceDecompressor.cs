/*
 * Decompresses an input stream into an output stream by pulling 4096-byte chunks from an Inflater
 * until it yields nothing. The Inflater reads block headers and Huffman-coded symbols through a
 * BitReader, emits literal bytes, and resolves length/distance back-references by copying from a
 * 32769-byte SlidingWindow that also receives every byte it outputs. Its decoding state lives in
 * fields, so a block or back-reference cut short by the caller's buffer resumes on the next Read.
 * Each block header is a 1-bit last-block flag followed by a 4-bit type: 4 (StoredBlock), 10
 * (FixedBlock) or 11 (DynamicBlock).
 */
using System;
using System.IO;


internal sealed class ResourceDecompressor
{
	public static void Decompress(Stream input, Stream output)
	{
		byte[] buffer = new byte[4096];
		ResourceDecompressor.Inflater inflater = new ResourceDecompressor.Inflater(input);
		int read;
		// Read returns 0 here only after the last block has been fully drained, which ends the
		// copy.
		while ((read = inflater.Read(buffer, 0, buffer.Length)) > 0)
		{
			output.Write(buffer, 0, read);
		}
	}

	public sealed class Inflater
	{
		private const int StoredBlock = 4;

		private const int FixedBlock = 10;

		private const int DynamicBlock = 11;

		private const int EndOfBlock = 256;

		private ResourceDecompressor.BitReader reader;

		private HuffmanTables tables;

		/// <summary>
		/// Taken from the header's first bit; once it is true, the next request for a header ends
		/// the stream.
		/// </summary>
		private bool isLastBlock;

		/// <summary>
		/// Bytes of the current stored block still to be copied verbatim from the stream.
		/// </summary>
		private int storedRemaining;

		private long blockStartPosition;

		private long position;

		private bool finished;

		/// <summary>
		/// Bytes of the current back-reference not yet copied because the caller's buffer filled;
		/// InflateBlock finishes them first on its next call.
		/// </summary>
		private int pendingLength;

		/// <summary>
		/// Set by the end-of-block symbol 256; InflateBlock then yields 0 so that Read moves on to
		/// the next header.
		/// </summary>
		private bool blockEnded;

		private ResourceDecompressor.SlidingWindow window = new ResourceDecompressor.SlidingWindow(32769);

		/// <summary>
		/// -1 means no block is open, so Read must parse a header before decoding.
		/// </summary>
		private int blockType = -1;

		private int pendingDistance = -1;

		public Inflater(Stream input)
		{
			reader = new ResourceDecompressor.BitReader(input);
		}

		public int Read(byte[] buffer, int offset, int count)
		{
			// Nothing is read for a zero count or after the last block has been consumed.
			if (count == 0 || finished)
			{
				return 0;
			}
			int total = 0;
			while (total < count)
			{
				// A false return from ReadBlockHeader means the previous header was the last one.
				while (blockType < 0 && !finished)
				{
					finished = !ReadBlockHeader();
				}
				if (finished)
				{
					break;
				}
				int read = InflateBlock(buffer, offset + total, count - total);
				if (read > 0)
				{
					total += read;
				}
				else
				{
					// A zero result means the block is exhausted; clearing blockType makes the
					// next pass read a new header.
					blockType = -1;
				}
			}
			return total;
		}

		private bool ReadBlockHeader()
		{
			if (isLastBlock)
			{
				return false;
			}
			blockStartPosition = reader.Position;
			isLastBlock = reader.ReadBits(1) > 0;
			blockType = reader.ReadBits(4);
			if (blockType == StoredBlock)
			{
				// Stored data starts on a byte boundary, so the unread bits of the current byte
				// are dropped first; the 16-bit length is then unmasked with a fixed XOR.
				reader.AlignToByte();
				storedRemaining = reader.ReadBits(16) ^ 0xDC67;
				tables = null;
				blockEnded = true;
			}
			else if (blockType == FixedBlock)
			{
				storedRemaining = 0;
				// No code description is read from the stream for this block type.
				tables = k.bzu;
				blockEnded = false;
			}
			else if (blockType == DynamicBlock)
			{
				HuffmanCode[] literalCodes;
				HuffmanCode[] distanceCodes;
				ReadDynamicCodes(reader, out literalCodes, out distanceCodes);
				storedRemaining = 0;
				tables = k.e(literalCodes, distanceCodes);
				blockEnded = false;
			}
			position = reader.Position;
			return true;
		}

		private int InflateBlock(byte[] buffer, int offset, int count)
		{
			int start = offset;
			if (blockType == StoredBlock)
			{
				// Copies straight from the stream; once storedRemaining reaches 0, this yields 0
				// and the block closes.
				if (storedRemaining > 0)
				{
					int length = Math.Min(count, storedRemaining);
					reader.ReadBytes(buffer, offset, length);
					window.Write(buffer, offset, length);
					storedRemaining -= length;
					count -= length;
					offset += length;
				}
			}
			else if (!blockEnded)
			{
				// Finish a back-reference left over from the previous call before decoding new
				// symbols.
				if (pendingLength > 0)
				{
					CopyFromWindow(buffer, ref offset, ref count);
				}
				while (count > 0)
				{
					int symbol = DecodeSymbol(reader, tables.LiteralTree);
					blockEnded = symbol == EndOfBlock;
					if (blockEnded)
					{
						break;
					}
					// Symbols below 256 are literal bytes; 257 to 285 begin a length/distance
					// pair.
					if (symbol < EndOfBlock)
					{
						buffer[offset++] = (byte)symbol;
						window.WriteByte((byte)symbol);
						count--;
					}
					else if (symbol <= 285)
					{
						int length = DecodeLength(reader, symbol);
						int distance = DecodeDistance(reader, tables.DistanceTree);
						pendingLength = length;
						pendingDistance = distance;
						CopyFromWindow(buffer, ref offset, ref count);
					}
				}
			}
			position = reader.Position;
			return offset - start;
		}

		/// <summary>
		/// Copies min(pendingLength, count) bytes from pendingDistance back and leaves the rest
		/// pending. When the distance is shorter than the length, the window chunk is replayed; for
		/// example, distance 2 and length 5 over "ab" gives "ababa". Each piece is also written to
		/// the window, so later references see it.
		/// </summary>
		private void CopyFromWindow(byte[] buffer, ref int offset, ref int count)
		{
			int length = Math.Min(pendingLength, count);
			byte[] chunk = window.Read(pendingDistance, Math.Min(length, pendingDistance));
			count -= length;
			pendingLength -= length;
			while (length > chunk.Length)
			{
				Array.Copy(chunk, 0, buffer, offset, chunk.Length);
				offset += chunk.Length;
				length -= chunk.Length;
				window.Write(chunk, 0, chunk.Length);
			}
			Array.Copy(chunk, 0, buffer, offset, length);
			offset += length;
			window.Write(chunk, 0, length);
		}

		/// <summary>
		/// Discards up to count bytes in steps of 1024; returns false if the output ended first.
		/// </summary>
		public bool Skip(int count)
		{
			byte[] buffer = new byte[1024];
			int read;
			while (count > 0 && (read = Read(buffer, 0, Math.Min(1024, count))) > 0)
			{
				count -= read;
			}
			return count <= 0;
		}

		/// <summary>
		/// Drains all remaining output, so the input is consumed through the last block.
		/// </summary>
		public void SkipToEnd()
		{
			byte[] buffer = new byte[1024];
			while (Read(buffer, 0, 1024) > 0)
			{
			}
		}

		/// <summary>
		/// Consumes exactly as many bits as the depth of the leaf it reaches.
		/// </summary>
		private static int DecodeSymbol(ResourceDecompressor.BitReader reader, HuffmanNode node)
		{
			while (node != null && !node.IsLeaf)
			{
				node = reader.ReadBits(1) > 0 ? node.One : node.Zero;
			}
			return node.Symbol;
		}

		/// <summary>
		/// The result is baseValue plus extraBits further bits read as an unsigned number; with 0
		/// extra bits, no input is consumed.
		/// </summary>
		private static int DecodeLength(ResourceDecompressor.BitReader reader, int symbol)
		{
			int baseValue;
			int extraBits;
			k.h(symbol, out baseValue, out extraBits);
			if (extraBits > 0)
			{
				return baseValue + reader.ReadBits(extraBits);
			}
			return baseValue;
		}

		/// <summary>
		/// The decoded symbol indexes a base array and an extra-bit-count array, and the extra bits
		/// are added to the base.
		/// </summary>
		private static int DecodeDistance(ResourceDecompressor.BitReader reader, HuffmanNode tree)
		{
			int code = DecodeSymbol(reader, tree);
			int baseValue = k.bzy[code];
			int extraBits = k.bzz[code];
			if (extraBits <= 0)
			{
				return baseValue;
			}
			return baseValue + reader.ReadBits(extraBits);
		}

		private void ReadDynamicCodes(ResourceDecompressor.BitReader reader, out HuffmanCode[] literalCodes, out HuffmanCode[] distanceCodes)
		{
			// Counts come first: 5 bits plus 257 literal/length codes (257 to 288), 5 bits plus 1
			// distance codes (1 to 32), and 4 bits plus 4 code-length codes (4 to 19).
			int literalCount = reader.ReadBits(5) + 257;
			int distanceCount = reader.ReadBits(5) + 1;
			int codeLengthCount = reader.ReadBits(4) + 4;
			int[] order = k.bzv;
			int[] codeLengthLengths = new int[19];
			// The 3-bit lengths arrive in the permuted order given by order; positions that are
			// not sent stay 0.
			for (int i = 0; i < codeLengthCount; i++)
			{
				codeLengthLengths[order[i]] = reader.ReadBits(3);
			}
			HuffmanCode[] codeLengthCodes = k.c(codeLengthLengths);
			HuffmanNode codeLengthTree = k.f(codeLengthCodes);
			// Literal and distance lengths are decoded as one run, so a repeat can span the
			// boundary between the two sets.
			int[] lengths = ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);
			literalCodes = new HuffmanCode[literalCount];
			for (int i = 0; i < literalCount; i++)
			{
				literalCodes[i].Length = lengths[i];
			}
			k.d(literalCodes);
			distanceCodes = new HuffmanCode[distanceCount];
			for (int i = 0; i < distanceCount; i++)
			{
				distanceCodes[i].Length = lengths[i + literalCount];
			}
			k.d(distanceCodes);
		}

		/// <summary>
		/// Symbols 0 to 15 are lengths; 16 repeats the previous length 3 to 6 times, 17 skips 3 to
		/// 10 zeros, and 18 skips 11 to 138 zeros. Skipped entries need no write because a new int
		/// array is already 0.
		/// </summary>
		private static int[] ReadCodeLengths(ResourceDecompressor.BitReader reader, HuffmanNode tree, int count)
		{
			int[] lengths = new int[count];
			int index = 0;
			while (index < count)
			{
				int symbol = DecodeSymbol(reader, tree);
				if (symbol < 16)
				{
					lengths[index] = symbol;
				}
				else if (symbol == 16)
				{
					int repeat = reader.ReadBits(2) + 3;
					for (int i = 0; i < repeat; i++)
					{
						lengths[index + i] = lengths[index - 1];
					}
					// Example: 16 with extra bits 01 gives repeat 4; this step plus the index++
					// below moves past all 4 filled slots.
					index += repeat - 1;
				}
				else if (symbol == 17)
				{
					int zeros = reader.ReadBits(3) + 3;
					index += zeros - 1;
				}
				else if (symbol == 18)
				{
					int zeros = reader.ReadBits(7) + 11;
					index += zeros - 1;
				}
				index++;
			}
			return lengths;
		}
	}

	/// <summary>
	/// Reads bits least-significant first from the stream's bytes; Position counts bits consumed,
	/// including aligned-away and byte-read bits.
	/// </summary>
	private sealed class BitReader
	{
		private uint buffer;

		private int bitOffset;

		private int bitsLoaded;

		private Stream stream;

		internal long Position;

		internal BitReader(Stream input)
		{
			stream = input;
		}

		internal int ReadBits(int count)
		{
			Position += count;
			int needed = count - (bitsLoaded - bitOffset);
			while (needed > 0)
			{
				// New bytes are loaded above the bits already held; at end of stream ReadByte
				// returns -1, and the checked cast throws OverflowException.
				buffer |= checked((uint)stream.ReadByte()) << bitsLoaded;
				bitsLoaded += 8;
				needed -= 8;
			}
			int value = (int)(buffer >> bitOffset) & ((1 << count) - 1);
			bitOffset += count;
			// Example: ReadBits(3) on an empty buffer loads one byte and returns its low 3 bits; a
			// following ReadBits(5) loads nothing, returns bits 3 to 7, and then resets here.
			if (bitsLoaded == bitOffset)
			{
				bitOffset = bitsLoaded = 0;
				buffer = 0u;
			}
			else if (bitOffset >= 8)
			{
				// Shifting out consumed bits leaves fewer than 8 unread bits after each call.
				buffer >>= bitOffset;
				bitsLoaded -= bitOffset;
				bitOffset = 0;
			}
			return value;
		}

		/// <summary>
		/// Drops the unread bits of the partly used byte and counts them in Position, so ReadBytes
		/// can read the stream directly.
		/// </summary>
		internal void AlignToByte()
		{
			if (bitsLoaded != bitOffset)
			{
				Position += bitsLoaded - bitOffset;
			}
			bitsLoaded = bitOffset = 0;
			buffer = 0u;
		}

		internal void ReadBytes(byte[] target, int offset, int count)
		{
			int read = 0;
			int chunk;
			while (read < count && (chunk = stream.Read(target, offset + read, count - read)) > 0)
			{
				read += chunk;
			}
			// Position is measured in bits, hence the shift by 3.
			Position += read << 3;
		}
	}

	/// <summary>
	/// Circular buffer of recent output; position is the next write index and wraps to 0 at Size.
	/// </summary>
	private sealed class SlidingWindow
	{
		private byte[] data;

		private int position;

		internal int Size;

		internal long TotalWritten;

		internal SlidingWindow(int size)
		{
			Size = size;
			data = new byte[size];
		}

		internal void WriteByte(byte value)
		{
			data[position++] = value;
			if (position >= Size)
			{
				position = 0;
			}
			TotalWritten++;
		}

		internal void Write(byte[] source, int offset, int count)
		{
			TotalWritten += count;
			if (count >= Size)
			{
				Array.Copy(source, offset, data, 0, Size);
				position = 0;
				return;
			}
			// Example: with Size 10, position 8 and count 5, 2 bytes go to 8 and 9 and 3 go to 0
			// to 2, leaving position 3.
			if (position + count > Size)
			{
				int first = Size - position;
				int rest = position + count - Size;
				Array.Copy(source, offset, data, position, first);
				Array.Copy(source, offset + first, data, 0, rest);
				position = rest;
				return;
			}
			Array.Copy(source, offset, data, position, count);
			position += count;
			if (position == Size)
			{
				position = 0;
			}
		}

		/// <summary>
		/// Returns length bytes that start distance bytes before position; CopyFromWindow keeps
		/// length no greater than distance. Example: with Size 10, position 3, distance 5 and
		/// length 4, tail is 2, so data[8..9] then data[0..1] are copied.
		/// </summary>
		internal byte[] Read(int distance, int length)
		{
			byte[] result = new byte[length];
			if (position < distance)
			{
				int tail = distance - position;
				if (tail < length)
				{
					Array.Copy(data, Size - tail, result, 0, tail);
					Array.Copy(data, 0, result, tail, length - tail);
				}
				else
				{
					Array.Copy(data, Size - tail, result, 0, length);
				}
				return result;
			}
			Array.Copy(data, position - distance, result, 0, length);
			return result;
		}
	}
}
