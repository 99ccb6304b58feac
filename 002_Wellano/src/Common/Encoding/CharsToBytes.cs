using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Wellano.Common.Encoding
{
    /// <summary>
    /// Converts in-memory characters to bytes, without requiring the full data to be in memory.
    /// </summary>
    internal sealed class CharsToBytes
    {
        /// <summary>
        /// Shared by all instances; only the encoder below keeps per-instance state between calls.
        /// </summary>
        private static readonly System.Text.Encoding Encoding = Utf8NoPreamble.Instance;

        [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1201:ElementsMustAppearInTheCorrectOrder", Justification = "For readability")]
        private readonly Encoder encoder = CharsToBytes.Encoding.GetEncoder();

        /// <summary>
        /// Reused for every call, so each returned segment is overwritten by the next Encode call.
        /// </summary>
        private byte[] bytes;

        /// <summary>
        /// Initializes a new instance of the <see cref="CharsToBytes" /> class.
        /// </summary>
        /// <param name="capacity">
        /// The initial capacity in bytes. The buffer is resized, if required, but initial sizing is better for performance.
        /// Default is 1 MB.
        /// </param>
        public CharsToBytes(int capacity = 1048576) => bytes = new byte[capacity];

        private void EnsureBufferSize(int charsCount)
        {
            var initialCapacity = bytes.Length;
            // Worst-case output size; growing to it means Convert never runs short of space.
            var maxRequiredCapacity = CharsToBytes.Encoding.GetMaxByteCount(charsCount);

            if (maxRequiredCapacity > initialCapacity)
            {
                initialCapacity = maxRequiredCapacity;
                // The old buffer is replaced, not copied, because earlier output need not survive.
                bytes = new byte[initialCapacity];
            }
        }

        private unsafe ArraySegment<byte> Encode(char* unsafeChars, int charsCount)
        {
            EnsureBufferSize(charsCount);

            fixed (byte* pBytes = bytes)
            {
                // Passing false keeps a trailing high surrogate inside the encoder, so it pairs
                // with the first character of the next string.
                encoder.Convert(unsafeChars, charsCount, pBytes, bytes.Length, false, out _, out var bytesUsed, out _);
                return new ArraySegment<byte>(bytes, 0, bytesUsed);
            }
        }

        /// <summary>
        /// Encodes the given string of characters to a byte array.
        /// </summary>
        /// <param name="str">
        /// A string to encode.
        /// </param>
        /// <returns>
        /// An array of bytes.
        /// </returns>
        public unsafe ArraySegment<byte> Encode(string str)
        {
            var charsCount = str.Length;

            if (charsCount == 0)
            {
                // An empty string returns a zero-length view and leaves the encoder state as it
                // was.
                return new ArraySegment<byte>(bytes, 0, 0);
            }

            // Pins the string so its characters can be read through a pointer while encoding.
            fixed (char* unsafeChars = str)
            {
                return Encode(unsafeChars, charsCount);
            }
        }
    }
}
