/*
 * Keeps a running FNV-1a hash in Current, seeded from the subclass's OffsetBasis at construction
 * and advanced one byte at a time by the subclass's Append. The GetHash overloads feed it an array
 * segment, a string, a stream read synchronously or asynchronously, or an async chunk source, and
 * return Current. GetHash never resets Current, so a second call continues from the first result.
 */
#nullable enable
// ReSharper disable StaticMemberInGenericType
namespace Wellano.Common
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;

    internal abstract class Fnv1aHashBase<T> 
        where T : struct
    {
        protected abstract T OffsetBasis { get; }

        protected abstract T FnvPrime { get; }

        protected abstract void Append(in byte value);

        protected T Current { get; set; }

        /// <summary>
        /// The abstract OffsetBasis is read before any derived constructor body runs.
        /// </summary>
        protected Fnv1aHashBase() => Initialize();

        protected void Initialize() => Current = OffsetBasis;

        protected void Append(in ArraySegment<byte> bytes)
        {
            var bytesArray = bytes.Array;
            var offset = bytes.Offset;
            // A default segment has a null Array; counting it as zero bytes makes the loop skip
            // it.
            var bytesCount = bytesArray != null ? bytes.Count : 0;
            for (int end = offset + bytesCount, i = offset; end > i; i++)
            {
                Append(bytesArray![i]);
            }
        }

        protected T GetHash(in ArraySegment<byte> bytes)
        {
            Append(bytes);
            return Current;
        }

        protected T GetHash(in string text)
        {
            // Each char adds its low byte, then its high byte only if nonzero: 'A' (0x0041) adds
            // 0x41 alone, and 0x0141 adds 0x41 then 0x01.
            for (int length = text?.Length ?? 0, i = 0; length > i; i++)
            {
                var unicodeCharCode = text![i];
                var byteCode = (byte)unicodeCharCode;
                Append(byteCode);

                byteCode = (byte)(unicodeCharCode >> 8);
                if (byteCode > 0)
                {
                    Append(byteCode);
                }
            }
            return Current;
        }

        protected T GetHash(in Stream streamContent)
        {
            // Disposing the BufferedStream also disposes streamContent, so the caller's stream is
            // closed afterwards.
            var bufferStream = new BufferedStream(streamContent);
            try
            {
                int value;
                while ((value = bufferStream.ReadByte()) != -1)
                {
                    Append((byte)value);
                }
            }
            finally
            {
                bufferStream.Close(); // required by erroneously resharper non-disposal-stream warning
                bufferStream.Dispose();
            }
            return Current;
        }

        public async Task<T> GetHash(
                Stream stream,
                CancellationToken cancellationToken)
        {
            // The chunk loop starts the next read before it hashes the current segment, so two
            // alternating buffers keep that read from overwriting bytes still being hashed.
            var doubleBuffer = new[] { new byte[4096], new byte[4096] };
            var bufferIndex = 0;
            return await GetHash(GetBytes);
            async Task<ArraySegment<byte>> GetBytes()
            {
                var readValue = await stream.ReadAsync(
                        doubleBuffer[bufferIndex],
                        0,
                        doubleBuffer[0].Length,
                        cancellationToken);
                var buffer = new ArraySegment<byte>(doubleBuffer[bufferIndex], 0, readValue);
                bufferIndex = bufferIndex == 0 ? 1 : 0;
                return buffer;
            }
        }

        public async Task<T> GetHash(Func<Task<ArraySegment<byte>>> readAsync)
        {
            // Each read is started before the previous chunk is appended. A zero-count chunk ends
            // the loop without starting another read.
            var contentBuffer = readAsync();
            while (true)
            {
                var buffer = await contentBuffer;
                if (buffer.Count == 0)
                {
                    break;
                }
                contentBuffer = readAsync();
                Append(buffer);
            }
            return Current;
        }
    }
}
