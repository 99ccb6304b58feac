/*
 * Reads and writes primitive values, decimals, dates, byte blobs and UTF-8 strings at positions in
 * a caller-owned byte array. The factory New picks a little- or big-endian subclass, which
 * supplies the multi-byte integer, char and double overloads. This base class holds the bounds
 * check and the members that do not depend on byte order. Most reads and writes return the bytes
 * consumed on success, or a negative shortfall without writing; ReadString instead returns an
 * empty string. Write(object) and the length-prefixed string helpers call the subclass overloads,
 * so their integers follow the chosen byte order.
 */
namespace Wellano.Common
{
    using System;

    internal abstract class ByteSerializer
    {
        public enum Endianness
        {
            LittleEndian = 0,
            BigEndian = 1,
        }

        public abstract int Write(byte[] buffer, int offset, char value);
        public abstract int Write(byte[] buffer, int offset, double value);
        public abstract int Write(byte[] buffer, int offset, ushort value);
        public abstract int Write(byte[] buffer, int offset, short value);
        public abstract int Write(byte[] buffer, int offset, uint value);
        public abstract int Write(byte[] buffer, int offset, int value);
        public abstract int Write(byte[] buffer, int offset, ulong value);
        public abstract int Write(byte[] buffer, int offset, long value);

        public abstract int Read(byte[] buffer, int offset, out char value);
        public abstract int Read(byte[] buffer, int offset, out double value);
        public abstract int Read(byte[] buffer, int offset, out ushort value);
        public abstract int Read(byte[] buffer, int offset, out short value);
        public abstract int Read(byte[] buffer, int offset, out uint value);
        public abstract int Read(byte[] buffer, int offset, out int value);
        public abstract int Read(byte[] buffer, int offset, out ulong value);
        public abstract int Read(byte[] buffer, int offset, out long value);

        /// <summary>
        /// Maps LittleEndian to ByteSerializerLE and BigEndian to ByteSerializerBE; any other
        /// value, e.g. (Endianness)2, reaches the default branch and throws ArgumentException.
        /// </summary>
        public static ByteSerializer New(Endianness endianness)
        {
            switch (endianness)
            {
                case Endianness.LittleEndian:
                    return new ByteSerializerLE();
                case Endianness.BigEndian:
                    return new ByteSerializerBE();
                default:
                    throw new ArgumentException("Endianness not expected", nameof(endianness));
            }
        }

        /// <summary>
        /// Guard for the members that copy values through pointers, which lay bytes out in the
        /// machine's native order; it throws NotSupportedException before the buffer is touched.
        /// </summary>
        public static void EnsureLittleEndian()
        {
            if (!BitConverter.IsLittleEndian)
            {
                throw new NotSupportedException("Not supported on big endian architectures.");
            }
        }

        /// <summary>
        /// available is the bytes left after the requested span, so a negative value is the
        /// shortfall. A 10-byte buffer with offset 8 and required 4 gives -2 and false, and callers
        /// return that -2. The checked block turns int overflow into an OverflowException rather
        /// than a wrapped count.
        /// </summary>
        public bool IsBufferBigEnough(
            byte[] buffer,
            int offset,
            int required,
            out int available)
        {
            available = checked(buffer.Length - (offset + required));
            return available >= 0;
        }

        public int Read(byte[] buffer, int offset, out byte value)
        {
            if (!IsBufferBigEnough(buffer, offset, sizeof(byte), out var available))
            {
                value = default(byte);
                return available;
            }
            value = buffer[offset];
            return sizeof(byte);
        }

        /// <summary>
        /// Only the source span is bounds-checked, so value must already hold at least length
        /// bytes.
        /// </summary>
        public int Read(byte[] buffer, int offset, int length, byte[] value)
        {
            if (!IsBufferBigEnough(buffer, offset, length, out var available))
            {
                return available;
            }
            Buffer.BlockCopy(buffer, offset, value, 0, length);
            return length;
        }

        /// <summary>
        /// Reinterprets 16 bytes as a decimal in the runtime's in-memory layout; both subclasses
        /// share this method, so decimals are stored the same way whichever Endianness was chosen.
        /// </summary>
        public unsafe int Read(byte[] buffer, int offset, out decimal value)
        {
            EnsureLittleEndian();
            if (!IsBufferBigEnough(buffer, offset, sizeof(decimal), out var available))
            {
                value = default(decimal);
                return available;
            }
            fixed (byte* valueAddress = &buffer[offset])
            {
                value = *(decimal*)valueAddress;
            }
            return sizeof(decimal);
        }

        /// <summary>
        /// Dates use a fixed 4-byte layout that ignores the serializer's byte order: day, month,
        /// then year low byte first. No time of day is stored, and bytes that are not a valid date,
        /// such as a zero day, make the DateTime constructor throw.
        /// </summary>
        public int Read(
            byte[] buffer,
            int offset,
            out DateTime value)
        {
            if (!IsBufferBigEnough(buffer, offset, 4, out var available))
            {
                value = default(DateTime);
                return available;
            }
            var day = buffer[offset];
            var month = buffer[offset + 1];
            var year = buffer[offset + 2] | buffer[offset + 3] << 8;
            value = new DateTime(year, month, day);
            return 4;
        }

        public string ReadString(
            byte[] buffer,
            int offset,
            int length)
        {
            if (!IsBufferBigEnough(buffer, offset, length, out var available))
            {
                return string.Empty;
            }
            return System.Text.Encoding.UTF8.GetString(buffer, offset, length);
        }

        /// <summary>
        /// Reads the 4-byte prefix in the subclass's byte order, then that many UTF-8 bytes. It
        /// returns prefix size plus declared length, e.g. 3 gives 7. If the prefix does not fit,
        /// value is null and the shortfall is returned.
        /// </summary>
        public int ReadStringPrefixedLength(
            byte[] buffer,
            int offset,
            out string value)
        {
            var lengthTotalBytes = Read(buffer, offset, out int length);
            if (lengthTotalBytes < 0)
            {
                value = null;
                return lengthTotalBytes;
            }
            value = ReadString(buffer, offset + sizeof(int), length);
            return lengthTotalBytes + length;
        }

        /// <summary>
        /// sbyte is widened to short, so it takes two bytes. Types with no case, including char,
        /// float and bool, fall through to the ArgumentException.
        /// </summary>
        public int Write(byte[] buffer, int offset, object value)
        {
            switch (value)
            {
                case byte byteValue:
                    return Write(buffer, offset, byteValue);
                case sbyte sbyteValue:
                    return Write(buffer, offset, (short)sbyteValue);
                case short shortValue:
                    return Write(buffer, offset, shortValue);
                case ushort ushortValue:
                    return Write(buffer, offset, ushortValue);
                case int intValue:
                    return Write(buffer, offset, intValue);
                case uint uintValue:
                    return Write(buffer, offset, uintValue);
                case long longValue:
                    return Write(buffer, offset, longValue);
                case ulong ulongValue:
                    return Write(buffer, offset, ulongValue);
                case double doubleValue:
                    return Write(buffer, offset, doubleValue);
                case decimal decimalValue:
                    return Write(buffer, offset, decimalValue);
                case byte[] blobValue:
                    return Write(buffer, offset, blobValue);
                case string stringValue:
                    return Write(buffer, offset, stringValue);
                case DateTime dateTimeValue:
                    return Write(buffer, offset, dateTimeValue);
            }
            throw new ArgumentException(
                    $"Type not expected {value.GetType()}",
                    nameof(value));
        }

        public int Write(byte[] buffer, int offset, byte value)
        {
            if (!IsBufferBigEnough(buffer, offset, sizeof(byte), out var available))
            {
                return available;
            }
            buffer[offset] = value;
            return sizeof(byte);
        }

        public int Write(byte[] buffer, int offset, byte[] values)
        {
            if (values == null || values.Length == 0)
            {
                return 0;
            }
            if (!IsBufferBigEnough(buffer, offset, values.Length, out var available))
            {
                return available;
            }
            Buffer.BlockCopy(values, 0, buffer, offset, values.Length);
            return values.Length;
        }

        public unsafe int Write(byte[] buffer, int offset, decimal value)
        {
            EnsureLittleEndian();
            if (!IsBufferBigEnough(buffer, offset, sizeof(decimal), out var available))
            {
                return available;
            }
            fixed (byte* valueAddress = &buffer[offset])
            {
                *(decimal*)valueAddress = value;
            }
            return sizeof(decimal);
        }

        public int Write(byte[] buffer, int offset, DateTime value)
        {
            if (!IsBufferBigEnough(buffer, offset, 4, out var available))
            {
                return available;
            }
            // Day, month and the high byte of any DateTime year fit in a byte, so these checked
            // casts do not throw. The low year byte must truncate and would throw inside checked
            // for years above 255: year 300 (0x012C) stores 0x2C at offset + 2 and 0x01 at offset
            // + 3.
            checked
            {
                buffer[offset] = (byte)value.Day;
                buffer[offset + 1] = (byte)value.Month;
                buffer[offset + 3] = (byte)(value.Year >> 8);
            }
            buffer[offset + 2] = (byte)value.Year;
            return 4;
        }

        public int Write(byte[] buffer, int offset, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return 0;
            }
            // The room check uses the encoder's worst-case count, so a buffer that would hold the
            // actual bytes can still be rejected. On success, GetBytes returns the actual count,
            // which may be smaller.
            var maxByteCount = Common.Encoding.Utf8NoPreamble.Instance.GetMaxByteCount(value.Length);
            if (!IsBufferBigEnough(buffer, offset, maxByteCount, out var available))
            {
                return available;
            }
            return Common.Encoding.Utf8NoPreamble.Instance.GetBytes(value, 0, value.Length, buffer, offset);
        }

        /// <summary>
        /// The string is written first, at offset + 4, because the prefix is its byte count and is
        /// known only afterwards. "abc" puts 3 bytes at offset + 4 and prefix 3 at offset, and
        /// returns 7. An empty string writes only a zero prefix.
        /// </summary>
        public int WriteStringLengthPrefixed(
            byte[] buffer,
            int offset,
            string value)
        {
            var writtenBytes = Write(buffer, offset + sizeof(int), value);
            if (writtenBytes < 0)
            {
                return writtenBytes;
            }
            return Write(buffer, offset, writtenBytes) + writtenBytes;
        }
    }
}
