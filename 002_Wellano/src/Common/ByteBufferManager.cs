/*
 * Keeps a growable byte array and a write position, and appends values through an
 * endianness-specific ByteSerializer chosen once in the constructor. Each Write asks the
 * serializer to encode at WriteOffset and moves the position forward by the bytes it reports. When
 * the serializer reports a shortfall, IncreaseBuffer enlarges the array and the same write is
 * retried recursively. Reads take an explicit offset rather than a cursor, and each read is
 * checked against WriteOffset so only written bytes can be read. Clear rewinds the position
 * without wiping the array, and AsSlice exposes the written prefix.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;

namespace Wellano.Common
{
    [SuppressMessage("ReSharper", "MemberCanBeMadeStatic.Global")]
    [SuppressMessage("ReSharper", "UnusedMethodReturnValue.Global")]
    [SuppressMessage("ReSharper", "UnusedParameter.Local")]
    internal sealed class ByteBufferManager
    {
        /// <summary>
        /// Upper limit for both the initial size and any grown size: 256 × 1024 × 1024 bytes, the
        /// 256MB named in the messages.
        /// </summary>
        private const int MaxBufferSize = 268435456;
        /// <summary>
        /// Count of bytes written so far; it is both the next write position and the exclusive end
        /// of readable data.
        /// </summary>
        public int WriteOffset { get; private set; }
        private readonly ByteSerializer byteSerializer;
        /// <summary>
        /// Replaced by a new array on each growth, so a reference taken before IncreaseBuffer keeps
        /// pointing at the old, shorter array.
        /// </summary>
        internal byte[] Buffer { get; private set; }

        /// <summary>
        ///     Creates a new instance of ByteBufferManager setting the buffer size passed as a parameter and using
        ///     little endian byte order.
        /// </summary>
        /// <param name="bufferSize">The initial byte buffer size, it must be equal or lower than 256MB.</param>
        public ByteBufferManager(int bufferSize) :
            this(bufferSize, ByteSerializer.Endianness.LittleEndian)
        { }

        /// <summary>
        ///     Creates a new instance of ByteBufferManager setting the buffer size and the endianness passed as arguments.
        /// </summary>
        /// <param name="bufferSize">
        ///     The initial byte buffer size, it must be equal or lower than 256MB.
        ///     Using lower sizes is encouraged.
        /// </param>
        /// <param name="endianness">The byte endianness to use in the buffer writing and reading.</param>
        public ByteBufferManager(int bufferSize, ByteSerializer.Endianness endianness)
        {
            // Only the upper bound is checked here, so a size of zero is accepted and gives an
            // empty array; a negative size makes the array allocation itself throw.
            if (bufferSize > MaxBufferSize)
            {
                throw new ArgumentOutOfRangeException(nameof(bufferSize), "The buffer cannot big bigger than 256MB");
            }
            Buffer = new byte[bufferSize];
            // The serializer is fixed for the life of the instance, so every write and read on one
            // buffer uses the same byte order; any enum value other than the two handled here is
            // rejected.
            switch (endianness)
            {
                case ByteSerializer.Endianness.LittleEndian:
                    byteSerializer = new ByteSerializerLE();
                    break;

                case ByteSerializer.Endianness.BigEndian:
                    byteSerializer = new ByteSerializerBE();
                    break;

                default:
                    throw new ArgumentException("Endianness not expected", nameof(endianness));
            }
        }

        /// <summary>
        ///     Returns a slice (ArraySegmet) of the current buffer from the offset @0 to the current write position.
        /// </summary>
        /// <returns>An ArraySegment containing the buffer to the current write position</returns>
        [NotNull]
        public ArraySegment<byte> AsSlice()
        {
            // The segment wraps the live array without copying. Its length is fixed at the current
            // WriteOffset, so later appends fall outside it. After IncreaseBuffer it still views
            // the old array, while Clear followed by new writes overwrites bytes it covers.
            return new ArraySegment<byte>(Buffer, 0, WriteOffset);
        }

        /// <summary>
        ///     Resets the buffer write position to 0.
        /// </summary>
        public void Clear()
        {
            // The old bytes stay in the array, but every Read is checked against WriteOffset, so
            // they can no longer be read and the next writes overwrite them from offset 0.
            WriteOffset = 0;
        }

        /// <summary>
        ///     Makes the buffer bigger than its current size, copying the data if any despite the write position.
        /// </summary>
        /// <param name="newSize">The size the new buffer must have, it must be bigger than the current one.</param>
        /// <exception cref="ArgumentOutOfRangeException">Will be thrown if the size parameter is equal or lower than the current one.</exception>
        public void IncreaseBuffer(int newSize)
        {
            // A new size equal to the current one is rejected too, so each successful call
            // strictly enlarges the array.
            if (newSize <= Buffer.Length || newSize > MaxBufferSize)
            {
                throw new ArgumentOutOfRangeException(nameof(newSize), newSize,
                    "The new buffer size must be greater than the current one and cannot exceed 256MB");
            }
            byte[] newBuffer = new byte[newSize];
            // The whole old array is copied, not only up to WriteOffset, and WriteOffset itself is
            // left unchanged, so appending resumes exactly where it stopped.
            System.Buffer.BlockCopy(Buffer, 0, newBuffer, 0, Buffer.Length);
            Buffer = newBuffer;
        }

        private void CheckReadingOffsetBoundaries(int readingOffset, int length)
        {
            // Only the end of the range is compared with WriteOffset. checked turns an int
            // overflow of offset plus length into an OverflowException instead of a wrapped value.
            // For example, with WriteOffset 10, a 4-byte read at offset 6 ends at 10 and passes,
            // while one at offset 8 ends at 12 and throws.
            if (checked(readingOffset + length) > WriteOffset)
            {
                throw new ArgumentOutOfRangeException(nameof(readingOffset),
                    "Reading offset is out of boundaries, no data has been written in this range");
            }
        }

        public void Write(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            // A positive result is the number of bytes written, and zero an empty value. A negative
            // result means the value did not fit, and its size tells how much to grow before the
            // write is tried again.
            int bytesWritten = byteSerializer.Write(Buffer, WriteOffset, value);
            if (bytesWritten > 0)
            {
                // checked makes an overflow of the position throw instead of wrapping to a
                // negative offset.
                WriteOffset = checked(WriteOffset + bytesWritten);
            }
            else if (bytesWritten < 0)
            {
                // Grows the buffer by exactly the shortfall and then retries. A result of exactly
                // 0 is an empty value, which writes nothing.
                IncreaseBuffer(checked(Buffer.Length + Math.Abs(bytesWritten)));
                // The retry repeats the whole write at the unchanged WriteOffset. For example, if
                // the serializer reports -6 on a 16-byte array, the array grows to 22 bytes and
                // the value is written again. Repeated shortfalls keep growing the array until
                // IncreaseBuffer throws above 256MB.
                Write(value);
            }
        }

        public void Write(byte value)
        {
            // Unlike the object and byte-array overloads, this and the other typed overloads send
            // every non-positive result, zero included, to the growth branch and grow by its
            // magnitude before retrying.
            int bytesWritten = byteSerializer.Write(Buffer, WriteOffset, value);
            if (bytesWritten > 0)
            {
                WriteOffset = checked(WriteOffset + bytesWritten);
            }
            else
            {
                IncreaseBuffer(checked(Buffer.Length + Math.Abs(bytesWritten)));
                Write(value);
            }
        }

        public void Write(ushort value)
        {
            int bytesWritten = byteSerializer.Write(Buffer, WriteOffset, value);
            if (bytesWritten > 0)
            {
                WriteOffset = checked(WriteOffset + bytesWritten);
            }
            else
            {
                IncreaseBuffer(checked(Buffer.Length + Math.Abs(bytesWritten)));
                Write(value);
            }
        }

        public void Write(short value)
        {
            int bytesWritten = byteSerializer.Write(Buffer, WriteOffset, value);
            if (bytesWritten > 0)
            {
                WriteOffset = checked(WriteOffset + bytesWritten);
            }
            else
            {
                IncreaseBuffer(checked(Buffer.Length + Math.Abs(bytesWritten)));
                Write(value);
            }
        }

        public void Write(uint value)
        {
            int bytesWritten = byteSerializer.Write(Buffer, WriteOffset, value);
            if (bytesWritten > 0)
            {
                WriteOffset = checked(WriteOffset + bytesWritten);
            }
            else
            {
                IncreaseBuffer(checked(Buffer.Length + Math.Abs(bytesWritten)));
                Write(value);
            }
        }

        public void Write(int value)
        {
            int bytesWritten = byteSerializer.Write(Buffer, WriteOffset, value);
            if (bytesWritten > 0)
            {
                WriteOffset = checked(WriteOffset + bytesWritten);
            }
            else
            {
                IncreaseBuffer(checked(Buffer.Length + Math.Abs(bytesWritten)));
                Write(value);
            }
        }

        public void Write(ulong value)
        {
            int bytesWritten = byteSerializer.Write(Buffer, WriteOffset, value);
            if (bytesWritten > 0)
            {
                WriteOffset = checked(WriteOffset + bytesWritten);
            }
            else
            {
                IncreaseBuffer(checked(Buffer.Length + Math.Abs(bytesWritten)));
                Write(value);
            }
        }

        public void Write(long value)
        {
            int bytesWritten = byteSerializer.Write(Buffer, WriteOffset, value);
            if (bytesWritten > 0)
            {
                WriteOffset = checked(WriteOffset + bytesWritten);
            }
            else
            {
                IncreaseBuffer(checked(Buffer.Length + Math.Abs(bytesWritten)));
                Write(value);
            }
        }

        public void Write(double value)
        {
            int bytesWritten = byteSerializer.Write(Buffer, WriteOffset, value);
            if (bytesWritten > 0)
            {
                WriteOffset = checked(WriteOffset + bytesWritten);
            }
            else
            {
                IncreaseBuffer(checked(Buffer.Length + Math.Abs(bytesWritten)));
                Write(value);
            }
        }

        public void Write(byte[] value)
        {
            // As in the object overload, a zero result is treated as an empty value and leaves
            // both the array and WriteOffset unchanged instead of growing.
            int bytesWritten = byteSerializer.Write(Buffer, WriteOffset, value);
            if (bytesWritten > 0)
            {
                WriteOffset = checked(WriteOffset + bytesWritten);
            }
            else if (bytesWritten < 0)
            {
                IncreaseBuffer(checked(Buffer.Length + Math.Abs(bytesWritten)));
                Write(value);
            }
        }

        public void Write(string value, bool prependLengthInBytes)
        {
            // Without a prefix, a null or empty string returns before the serializer is called and
            // the buffer is left untouched. With a prefix, it still goes to the serializer so the
            // prefixed form is written.
            if (string.IsNullOrEmpty(value) && !prependLengthInBytes)
            {
                return;
            }
            // The recursive retry below passes the same flag, so after growth the same encoding is
            // attempted again.
            int bytesWritten = prependLengthInBytes
                ? byteSerializer.WriteStringLengthPrefixed(Buffer, WriteOffset, value)
                : byteSerializer.Write(Buffer, WriteOffset, value);
            if (bytesWritten > 0)
            {
                WriteOffset = checked(WriteOffset + bytesWritten);
            }
            else
            {
                IncreaseBuffer(checked(Buffer.Length + Math.Abs(bytesWritten)));
                Write(value, prependLengthInBytes);
            }
        }

        public void Write(DateTime value)
        {
            int bytesWritten = byteSerializer.Write(Buffer, WriteOffset, value);
            if (bytesWritten > 0)
            {
                WriteOffset = checked(WriteOffset + bytesWritten);
            }
            else
            {
                IncreaseBuffer(checked(Buffer.Length + Math.Abs(bytesWritten)));
                Write(value);
            }
        }

        public void Write(decimal value)
        {
            int bytesWritten = byteSerializer.Write(Buffer, WriteOffset, value);
            if (bytesWritten > 0)
            {
                WriteOffset = checked(WriteOffset + bytesWritten);
            }
            else
            {
                IncreaseBuffer(checked(Buffer.Length + Math.Abs(bytesWritten)));
                Write(value);
            }
        }

        public void Read(int offset, out byte value, out int bytesRead)
        {
            // Each fixed-size read first checks that its full width lies inside the written data,
            // then passes the raw offset to the serializer, which reports the bytes it consumed
            // through bytesRead.
            CheckReadingOffsetBoundaries(offset, 1);
            bytesRead = byteSerializer.Read(Buffer, offset, out value);
        }

        public void Read(int offset, out ushort value, out int bytesRead)
        {
            CheckReadingOffsetBoundaries(offset, 2);
            bytesRead = byteSerializer.Read(Buffer, offset, out value);
        }

        public void Read(int offset, out short value, out int bytesRead)
        {
            CheckReadingOffsetBoundaries(offset, 2);
            bytesRead = byteSerializer.Read(Buffer, offset, out value);
        }

        public void Read(int offset, out uint value, out int bytesRead)
        {
            CheckReadingOffsetBoundaries(offset, 4);
            bytesRead = byteSerializer.Read(Buffer, offset, out value);
        }

        public void Read(int offset, out int value, out int bytesRead)
        {
            CheckReadingOffsetBoundaries(offset, 4);
            bytesRead = byteSerializer.Read(Buffer, offset, out value);
        }

        public void Read(int offset, out ulong value, out int bytesRead)
        {
            CheckReadingOffsetBoundaries(offset, 8);
            bytesRead = byteSerializer.Read(Buffer, offset, out value);
        }

        public void Read(int offset, out long value, out int bytesRead)
        {
            CheckReadingOffsetBoundaries(offset, 8);
            bytesRead = byteSerializer.Read(Buffer, offset, out value);
        }

        public void Read(int offset, out double value, out int bytesRead)
        {
            CheckReadingOffsetBoundaries(offset, 8);
            bytesRead = byteSerializer.Read(Buffer, offset, out value);
        }

        public void Read(int offset, int length, byte[] value, out int bytesRead)
        {
            // The caller supplies both the length and the destination array; only the source range
            // is checked against WriteOffset here.
            CheckReadingOffsetBoundaries(offset, length);
            bytesRead = byteSerializer.Read(Buffer, offset, length, value);
        }

        public void ReadStringPrependedLength(int offset, out string value, out int bytesRead)
        {
            // The number of bytes consumed is known only from the serializer's result, so here the
            // range check runs after the read, against offset plus that count.
            bytesRead = byteSerializer.ReadStringPrefixedLength(Buffer, offset, out value);
            CheckReadingOffsetBoundaries(offset, bytesRead);
        }

        public void ReadStringFixedLength(int offset, int length, out string value)
        {
            // No byte count is returned because the caller already passed the length consumed.
            CheckReadingOffsetBoundaries(offset, length);
            value = byteSerializer.ReadString(Buffer, offset, length);
        }

        public void Read(int offset, out DateTime value, out int bytesRead)
        {
            CheckReadingOffsetBoundaries(offset, 4);
            bytesRead = byteSerializer.Read(Buffer, offset, out value);
        }

        public void Read(int offset, out decimal value, out int bytesRead)
        {
            // A decimal is checked as a 16-byte value before it is read.
            CheckReadingOffsetBoundaries(offset, 16);
            bytesRead = byteSerializer.Read(Buffer, offset, out value);
        }
    }
}
