/*
 * Parses one 512-byte tar header block into a name, a size and a type byte, or marks it as empty
 * when every byte is zero, since a tar archive ends with such blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Wellano.Setup
{
    internal sealed class TarArchiveEntry
    {
        private TarArchiveEntry(bool empty)
        {
            this.Name = string.Empty;
            this.IsEmpty = empty;
        }

        private TarArchiveEntry(string name, int size, TarArchiveEntryType type)
            : this(false)
        {
            this.Name = name;
            this.Size = size;
            this.Type = type;
        }

        public string Name { get; }

        public int Size { get; }

        public TarArchiveEntryType Type { get; }

        public bool IsEmpty { get; }

        public static async Task<TarArchiveEntry> ReadAsync(Stream stream)
        {
            int index = 0;
            byte[] buffer = new byte[TarArchive.BlockSize];
            // A stream read can return fewer bytes than asked, so this loops until the block is
            // full; if the stream ends partway, it throws.
            while (index < TarArchive.BlockSize)
            {
                int count = await stream.ReadAsync(buffer, index, TarArchive.BlockSize - index);
                if (count == 0) throw new EndOfStreamException("The archive ends inside a header block.");
                index += count;
            }

            if (buffer.All(b => b == 0))
            {
                return new TarArchiveEntry(true);
            }

            string name = Encoding.ASCII.GetString(buffer, 0, 100).Trim('\0').Trim();
            // The size field is octal ASCII at offset 124, so "00000001274" parses to 700; any
            // non-octal character throws.
            int size = Convert.ToInt32(Encoding.ASCII.GetString(buffer, 124, 12).Trim('\0').Trim(), 8);
            // The raw character at offset 156 is cast to the enum, so the value is the character
            // code; for example, '0' becomes 48.
            var type = (TarArchiveEntryType)Encoding.ASCII.GetChars(buffer, 156, 1)[0];

            return new TarArchiveEntry(name, size, type);
        }
    }
}
