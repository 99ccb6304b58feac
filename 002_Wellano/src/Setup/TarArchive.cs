/*
 * Walks a tar stream header by header, passing each non-empty entry to a callback and then
 * consuming the zero padding that rounds its data up to a 512-byte block; two empty header blocks
 * in a row end the walk.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Wellano.Setup
{
    internal sealed class TarArchive
    {
        public const int BlockSize = 512;

        private long position;
        private readonly Stream stream;

        public TarArchive(Stream stream)
        {
            this.stream = stream;
        }

        public async Task ReadEntriesAsync(Func<TarArchiveEntry, Task> callback)
        {
            int emptyCount = 0;
            while (emptyCount < 2)
            {
                TarArchiveEntry entry = await TarArchiveEntry.ReadAsync(this.stream);
                // Counts header plus data; for example, Size 700 from position 0 gives 1212, so
                // 324 padding bytes follow and the position ends at 1536.
                this.position += entry.Size + BlockSize;
                if (entry.IsEmpty)
                {
                    emptyCount++;
                    continue;
                }

                emptyCount = 0;
                // The callback must read exactly Size data bytes from the shared stream, because
                // the padding is read directly after it returns.
                await callback(entry);
                int paddingCount = (int)((BlockSize - this.position % BlockSize) % BlockSize);

                int index = 0;
                byte[] paddingBuffer = new byte[paddingCount];
                while (index < paddingCount)
                {
                    int count = await this.stream.ReadAsync(paddingBuffer, index, paddingCount - index);
                    if (count == 0) throw new EndOfStreamException("The archive ends inside a padding block.");
                    index += count;
                }

                if (paddingBuffer.Any(x => x != 0))
                {
                    throw new InvalidDataException("Padding contains non-zero values");
                }

                this.position += index;
            }
        }
    }
}
