using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Wellano.Common.Encoding
{
    /// <summary>
    /// Converts in-memory bytes to characters, without requiring the full data to be in memory.
    /// </summary>
    internal sealed class BytesToChars
    {
        /// <summary>
        /// Shared by all instances; only the decoder below keeps per-instance state between calls.
        /// </summary>
        private static readonly System.Text.Encoding Encoding = Utf8NoPreamble.Instance;

        [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1201:ElementsMustAppearInTheCorrectOrder", Justification = "For readability")]
        private readonly Decoder decoder = BytesToChars.Encoding.GetDecoder();

        /// <summary>
        /// Reused for every call, so each returned segment is overwritten by the next Decode call.
        /// </summary>
        private char[] chars;

        /// <summary>
        /// Initializes a new instance of the <see cref="BytesToChars" /> class.
        /// </summary>
        /// <param name="capacity">
        /// The initial capacity in characters. The buffer is resized, if required, but initial sizing is better for performance.
        /// Default is 1 MB in each direction (== 2MB buffer overall).
        /// </param>
        public BytesToChars(int capacity = 1048576) => chars = new char[capacity];

        /// <summary>
        /// Converts the given bytes to characters.
        /// </summary>
        /// <param name="bytes">
        /// An array of bytes to decode.
        /// </param>
        /// <returns>
        /// An array of characters.
        /// </returns>
        public ArraySegment<char> Decode(ArraySegment<byte> bytes)
        {
            var byteCount = bytes.Count;

            if (byteCount == 0)
            {
                // An empty input returns a zero-length view over the current buffer without
                // touching the decoder.
                return new ArraySegment<char>(chars, 0, 0);
            }

            var initialCapacity = chars.Length;
            // Worst case for this byte count; growing to it means one Convert call can never run
            // out of output space.
            var maxRequiredCapacity = BytesToChars.Encoding.GetMaxCharCount(byteCount);

            if (maxRequiredCapacity > initialCapacity)
            {
                initialCapacity = maxRequiredCapacity;
                // The old buffer is replaced, not copied, because nothing from earlier calls has
                // to survive.
                chars = new char[initialCapacity];
            }

            // Passing false keeps a partial multi-byte sequence at the end inside the decoder, so
            // it joins the bytes of the next call instead of becoming a replacement character.
            decoder.Convert(bytes.Array, bytes.Offset, byteCount, chars, 0, initialCapacity, false, out _, out var charsUsed, out _);
            return new ArraySegment<char>(chars, 0, charsUsed);
        }
    }
}
