using System;
using System.IO;
using System.Threading.Tasks;
using SharpCompress.Compressors.LZMA;

namespace Wellano.Setup.Compression
{
	/// <summary>
	/// Decodes the LZMA-alone format: 5 bytes of coder properties, the uncompressed size as a
	/// little-endian 64-bit number (-1 when unknown), then the compressed data.
	/// </summary>
	internal static class LzmaFile
	{
		private const int PropertiesSize = 5;

		public static async Task<byte[]> DecodeInMemoryAsync(Stream stream)
		{
			var header = new byte[PropertiesSize + sizeof(long)];
			for (int read = 0; read < header.Length;)
			{
				int count = await stream.ReadAsync(header, read, header.Length - read);
				if (count == 0)
				{
					throw new EndOfStreamException("The LZMA header is incomplete");
				}

				read += count;
			}

			var properties = new byte[PropertiesSize];
			Array.Copy(header, properties, PropertiesSize);
			long uncompressedSize = BitConverter.ToInt64(header, PropertiesSize);

			using var lzmaStream = new LzmaStream(properties, stream, -1, uncompressedSize);
			using var output = new MemoryStream();
			await lzmaStream.CopyToAsync(output);

			return output.ToArray();
		}
	}
}
