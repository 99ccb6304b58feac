using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Numerics;

namespace Wellano.Common.Encoding
{
    /// <summary>
    /// Methods to serialize and deserialize integers encoded as Little Endian Base 128.
    /// </summary>
    internal static class LittleEndianBase128
    {
        /// <summary>
        /// Writes exactly 32 bits to the given stream
        /// </summary>
        /// <param name="stream">Stream to write to.</param>
        /// <param name="value">Value to write.</param>
        public static void WriteInt32(this Stream stream, int value)
            => stream.Write(BitConverter.GetBytes(value), 0, 4);

        /// <summary>
        /// Writes the given value encoded as Little Endian Base 128 into the given stream.
        /// </summary>
        /// <param name="stream">Stream to write to.</param>
        /// <param name="value">Value to write.</param>
        public static void Write7BitInt32(this Stream stream, int value) =>
            Write7BitInt32(stream, checked((uint)value));

        /// <summary>
        /// Writes the given value encoded as Little Endian Base 128 into the given stream.
        /// </summary>
        /// <param name="stream">Stream to write to.</param>
        /// <param name="value">Value to write.</param>
        public static void Write7BitInt32(this Stream stream, uint value)
        {
            // Seven bits per byte, lowest bits first, with the high bit marking that more bytes
            // follow; for example, 300 is written as 0xAC then 0x02.
            for (; value > 127; value = value >> 7)
            {
                var b = checked((byte)((value & 127) | 128));
                stream.WriteByte(b);
            }

            stream.WriteByte(checked((byte)value));
        }

        /// <summary>
        /// Writes the given value encoded as Little Endian Base 128 into the given stream.
        /// </summary>
        /// <param name="stream">Stream to write to.</param>
        /// <param name="bigInteger">Value to write.</param>
        public static void Write7BitBigInt(this Stream stream, BigInteger bigInteger)
        {
            // A negative value never enters the loop and is written as a single byte.
            for (; bigInteger > 127; bigInteger = bigInteger >> 7)
            {
                var b = (byte)((bigInteger & 127) | 128);
                stream.WriteByte(b);
            }

            stream.WriteByte((byte)bigInteger);
        }

        /// <summary>
        /// Gets the number of bytes the given value requires when encoded as Little Endian Base 128.
        /// </summary>
        /// <returns>
        /// The number of bytes an unsigned value with the given value requires.
        /// </returns>
        [SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1202:ElementsMustBeOrderedByAccess", Justification = "Readability")]
        public static int Get7BitUint64OutputSize(in ulong uint64) =>
            1UL switch
            {
                _ when uint64 < 34359738368 =>
                    1UL switch
                    {
                        _ when uint64 < (1 << 14) =>
                            1UL switch
                            {
                                _ when uint64 < (1 << 7) => 1,
                                _ => 2
                            },
                        _ when uint64 < (1 << 21) => 3,
                        _ when uint64 < (1 << 28) => 4,
                        _ => 5
                    },
                _ when uint64 < 562949953421312 =>
                    1UL switch
                    {
                        _ when uint64 < 4398046511104 => 6,
                        _ => 7
                    },
                _ when uint64 < 72057594037927936 => 8,
                _ when uint64 < 9223372036854775808 => 9,
                _ => 10
            };

        /// <summary>
        /// Writes the given value encoded as Little Endian Base 128 into the given buffer.
        /// </summary>
        /// <param name="uint64">The value to encode into the buffer.</param>
        /// <param name="buffer">The buffer to build the value in.</param>
        /// <param name="offset">The offset in the buffer to put the value.</param>
        /// <returns>
        /// The number of bytes written.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Offset was negative or the buffer was not large enough for the value given.
        /// </exception>
        [SuppressMessage("StyleCop.CSharp.SpacingRules", "SA1025:CodeMustNotContainMultipleWhitespaceInARow", Justification = "Reviewed.")]
        public static int Write7BitUint64(in ulong uint64, in byte[] buffer, in int offset)
        {
            // Rejects a negative offset before any space check, so a negative offset cannot pass
            // that check.
            if (0 > offset)
            {
                throw new ArgumentOutOfRangeException(nameof(offset), offset, "Offset must be zero or positive.");
            }

            var spaceAvailable = checked(buffer.Length - offset);
            var outputSize = Get7BitUint64OutputSize(in uint64);

            if (outputSize > spaceAvailable)
            {
                throw new ArgumentOutOfRangeException(nameof(uint64), uint64, $"Value {uint64} requires at least {outputSize} bytes in {nameof(buffer)}, but only {spaceAvailable} bytes are available.");
            }

            var endMinusOne = checked(offset + outputSize - 1);
            var deconstructed = uint64;

            // Every byte except the last has the continuation bit set; the last byte holds the
            // remaining high bits.
            for (var i = offset; endMinusOne > i; i = checked(i + 1))
            {
                buffer[i] = checked((byte)((deconstructed & 127UL) | 128UL));
                deconstructed >>= 7;
            }

            buffer[endMinusOne] = checked((byte)deconstructed);
            return outputSize;
        }

        /// <summary>
        /// Writes the given value encoded as Little Endian Base 128 into the given stream.
        /// </summary>
        /// <param name="stream">Stream to write to.</param>
        /// <param name="bigInteger">Value to write.</param>
        public static void Write7BitBigInt(this Stream stream, byte[] bigInteger) => Write7BitBigInt(stream, new BigInteger(bigInteger));

        /// <summary>
        /// Tries to read the given number of bytes from the stream.
        /// </summary>
        /// <param name="stream">Stream to read the integer from.</param>
        /// <param name="result">The integer value read if the stream had enough bytes, means it's the value
        /// of the read bytes if the result of this method is true.</param>
        /// <returns>
        /// True, if the stream had enough bytes, false if it had to few bytes or reading was not possible at all.
        /// </returns>
        public static bool TryRead7BitInt32(this Stream stream, out int result)
        {
            result = 0;
            int b;
            var offset = 0;

            do
            {
                b = stream.ReadByte();

                if (-1 == b)
                {
                    return false;
                }

                var shortB = checked((byte)(b & 127));
                // Each group of 7 bits is shifted into place, lowest group first.
                result = result | (shortB << checked(7 * offset));
                offset = checked(offset + 1);
            }
            while ((0 != (128 & b)) && 5 > offset);

            // The loop stops by 5 bytes at the latest, so this returns true whenever the stream
            // did not end early.
            return 6 > offset;
        }

        /// <summary>
        /// Tries to read the given number of bytes from the stream.
        /// </summary>
        /// <param name="stream">Stream to read the big integer from.</param>
        /// <param name="bigInteger">The integer value read if the stream had enough bytes, means it's the value
        /// of the read bytes if the result of this method is true.</param>
        /// <returns>
        /// True, if the stream had enough bytes, false if it had to few bytes or reading was not possible at all.
        /// </returns>
        public static bool TryRead7BitBigInteger(this Stream stream, out BigInteger bigInteger)
        {
            bigInteger = BigInteger.Zero;
            int b;
            var offset = 0;

            do
            {
                b = stream.ReadByte();

                if (-1 == b)
                {
                    return false;
                }

                BigInteger shortB = checked((byte)(b & 127));
                bigInteger = bigInteger | (shortB << checked(7 * offset));
                offset = checked(offset + 1);
            }
            while (0 != (128 & b));

            return true;
        }
    }
}
