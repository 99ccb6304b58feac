/*
 * Little-endian implementation of the byte-order-specific overloads, placing the least significant
 * byte first. Integer reads and writes use shifts, so their layout does not depend on the machine.
 * double is copied straight between buffer and memory through a pointer after the little-endian
 * guard, which gives its IEEE 754 bytes in little-endian order. char and the signed types reuse
 * the unsigned path of the same width, and their readers pass a shortfall through with a zero
 * value.
 */
namespace Wellano.Common
{
    internal sealed class ByteSerializerLE : ByteSerializer
    {
        public override int Write(byte[] buffer, int offset, char value)
        {
            return Write(buffer, offset, (ushort)value);
        }

        /// <summary>
        /// A store through a double pointer uses native byte order; EnsureLittleEndian makes that
        /// the little-endian layout this class writes.
        /// </summary>
        public override unsafe int Write(byte[] buffer, int offset, double value)
        {
            EnsureLittleEndian();
            if (!IsBufferBigEnough(buffer, offset, sizeof(double), out var available))
            {
                return available;
            }
            fixed (byte* valueAddress = &buffer[offset])
            {
                *(double*)valueAddress = value;
            }
            return sizeof(double);
        }

        /// <summary>
        /// 0x1234 becomes 0x34 at offset and 0x12 at offset + 1.
        /// </summary>
        public override int Write(byte[] buffer, int offset, ushort value)
        {
            if (!IsBufferBigEnough(buffer, offset, sizeof(ushort), out var available))
            {
                return available;
            }
            buffer[offset] = (byte)value;
            buffer[offset + 1] = (byte)(value >> 8);
            return sizeof(ushort);
        }

        public override int Write(byte[] buffer, int offset, short value)
        {
            return Write(buffer, offset, (ushort)value);
        }

        /// <summary>
        /// 0x11223344 is stored as 44 33 22 11 from offset upward.
        /// </summary>
        public override int Write(byte[] buffer, int offset, uint value)
        {
            if (!IsBufferBigEnough(buffer, offset, sizeof(uint), out var available))
            {
                return available;
            }
            buffer[offset] = (byte)value;
            buffer[offset + 1] = (byte)(value >> 8);
            buffer[offset + 2] = (byte)(value >> 16);
            buffer[offset + 3] = (byte)(value >> 24);
            return sizeof(uint);
        }

        public override int Write(byte[] buffer, int offset, int value)
        {
            return Write(buffer, offset, (uint)value);
        }

        /// <summary>
        /// Byte offset + n receives bits 8n to 8n + 7 of the value.
        /// </summary>
        public override int Write(byte[] buffer, int offset, ulong value)
        {
            if (!IsBufferBigEnough(buffer, offset, sizeof(ulong), out var available))
            {
                return available;
            }
            buffer[offset] = (byte)value;
            buffer[offset + 1] = (byte)(value >> 8);
            buffer[offset + 2] = (byte)(value >> 16);
            buffer[offset + 3] = (byte)(value >> 24);
            buffer[offset + 4] = (byte)(value >> 32);
            buffer[offset + 5] = (byte)(value >> 40);
            buffer[offset + 6] = (byte)(value >> 48);
            buffer[offset + 7] = (byte)(value >> 56);
            return sizeof(ulong);
        }

        public override int Write(byte[] buffer, int offset, long value)
        {
            return Write(buffer, offset, (ulong)value);
        }

        /// <summary>
        /// offset is the least significant byte; the first byte needs no cast because ORing with
        /// the ulong terms promotes it.
        /// </summary>
        public override int Read(byte[] buffer, int offset, out ulong value)
        {
            if (!IsBufferBigEnough(buffer, offset, sizeof(ulong), out var available))
            {
                value = default(ulong);
                return available;
            }
            value = checked(buffer[offset] |
                            (ulong)buffer[offset + 1] << 8 |
                            (ulong)buffer[offset + 2] << 16 |
                            (ulong)buffer[offset + 3] << 24 |
                            (ulong)buffer[offset + 4] << 32 |
                            (ulong)buffer[offset + 5] << 40 |
                            (ulong)buffer[offset + 6] << 48 |
                            (ulong)buffer[offset + 7] << 56);
            return sizeof(ulong);
        }

        public override int Read(byte[] buffer, int offset, out long value)
        {
            var readBytes = Read(buffer, offset, out ulong unsignedValue);
            if (readBytes < 0)
            {
                value = 0;
                return readBytes;
            }
            // The cast keeps the bit pattern, so eight 0xFF bytes give -1 in an unchecked context.
            value = (long)unsignedValue;
            return readBytes;
        }

        public override int Read(byte[] buffer, int offset, out uint value)
        {
            if (!IsBufferBigEnough(buffer, offset, sizeof(uint), out var available))
            {
                value = default(uint);
                return available;
            }
            value = checked(buffer[offset] |
                            (uint)buffer[offset + 1] << 8 |
                            (uint)buffer[offset + 2] << 16 |
                            (uint)buffer[offset + 3] << 24);
            return sizeof(uint);
        }

        public override int Read(byte[] buffer, int offset, out int value)
        {
            var readBytes = Read(buffer, offset, out uint unsignedValue);
            if (readBytes < 0)
            {
                value = 0;
                return readBytes;
            }
            value = (int)unsignedValue;
            return readBytes;
        }

        public override int Read(byte[] buffer, int offset, out ushort value)
        {
            if (!IsBufferBigEnough(buffer, offset, sizeof(ushort), out var available))
            {
                value = default(ushort);
                return available;
            }
            // aux is at most 0xFFFF, so the checked narrowing never throws.
            var aux = buffer[offset] | (uint)buffer[offset + 1] << 8;
            value = checked((ushort)aux);
            return sizeof(ushort);
        }

        public override int Read(byte[] buffer, int offset, out short value)
        {
            var readBytes = Read(buffer, offset, out ushort unsignedValue);
            if (readBytes < 0)
            {
                value = 0;
                return readBytes;
            }
            value = (short)unsignedValue;
            return readBytes;
        }

        /// <summary>
        /// Loads the 8 bytes in native order and is the inverse of the pointer store in the double
        /// Write.
        /// </summary>
        public override unsafe int Read(byte[] buffer, int offset, out double value)
        {
            EnsureLittleEndian();
            if (!IsBufferBigEnough(buffer, offset, sizeof(double), out var available))
            {
                value = default(double);
                return available;
            }
            fixed (byte* valueAddress = &buffer[offset])
            {
                value = *(double*)valueAddress;
            }
            return sizeof(double);
        }

        public override int Read(byte[] buffer, int offset, out char value)
        {
            var readBytes = Read(buffer, offset, out ushort unsignedValue);
            if (readBytes < 0)
            {
                value = default(char);
                return readBytes;
            }
            value = (char)unsignedValue;
            return readBytes;
        }
    }
}
