/*
 * Gzip-compresses and decompresses whole byte arrays in memory; each call stands alone with no
 * shared state. Zip and ZipAsync use the same optimal level, one blocking and one awaiting, and
 * UnzipAsync reverses the output of either.
 */
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace Core
{
	/// <summary>
	/// Compresses the serialized payloads of the cache covers (BL/Managers/BaseCover.cs) with gzip.
	/// </summary>
	public static class Packer
	{
		public static byte[] Zip(byte[] data)
		{
			using (var output = new MemoryStream())
			{
				using (var gzip = new GZipStream(output, CompressionLevel.Optimal))
				{
					gzip.Write(data, 0, data.Length);
				}
				// The inner using must close first, so the gzip stream flushes its last block and
				// footer into output before the bytes are copied.
				return output.ToArray();
			}
		}

		public static async Task<byte[]> ZipAsync(byte[] data)
		{
			using (var output = new MemoryStream())
			{
				using (var gzip = new GZipStream(output, CompressionLevel.Optimal))
				{
					await gzip.WriteAsync(data, 0, data.Length);
				}
				return output.ToArray();
			}
		}

		public static async Task<byte[]> UnzipAsync(byte[] data)
		{
			using (var input = new MemoryStream(data))
			using (var gzip = new GZipStream(input, CompressionMode.Decompress))
			using (var output = new MemoryStream())
			{
				await gzip.CopyToAsync(output);
				return output.ToArray();
			}
		}
	}
}
