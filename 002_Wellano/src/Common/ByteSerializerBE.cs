/*
 * Big-endian implementation of the byte-order-specific overloads, placing the most significant
 * byte first. Only the ushort, uint and ulong methods touch the buffer. char and the signed types
 * cast to and from the unsigned type of the same width and keep the bit pattern. double travels
 * through the ulong path as its raw 64 bits. On a short buffer the signed and char readers pass
 * the negative shortfall through and set the value to zero.
 */
namespace Wellano.Common
{
    internal sealed class ByteSerializerBE : ByteSerializer
    {
        public override int Write(byte[] buffer, int offset, char value)
        {
            return Write(buffer, offset, (ushort)value);
        }

        /// <summary>
        /// Copies the double's 64 bits into a ulong through a pointer, then writes them big-endian,
        /// so 1.0 (bits 0x3FF0000000000000) starts with byte 0x3F.
        /// </summary>
        public override unsafe int Write(byte[] buffer, int offset, double value)
        {
            EnsureLittleEndian();
            var data = *(ulong*)&value;
            return Write(buffer, offset, data);
        }

        /// <summary>
        /// 0x1234 becomes 0x12 at offset and 0x34 at offset + 1.
        /// </summary>
        public override int Write(byte[] buffer, int offset, ushort value)
        {
            if (!IsBufferBigEnough(buffer, offset, sizeof(ushort), 
                        out var available))
            {
                return available;
            }
            buffer[offset + 1] = (byte)value;
            buffer[offset] = (byte)(value >> 8);
            return sizeof(ushort);
        }

        public override int Write(byte[] buffer, int offset, short value)
        {
            return Write(buffer, offset, (ushort)value);
        }

        /// <summary>
        /// 0x11223344 is stored as 11 22 33 44 from offset upward.
        /// </summary>
        public override int Write(byte[] buffer, int offset, uint value)
        {
            if (!IsBufferBigEnough(buffer, offset, sizeof(uint), 
                        out var available))
            {
                return available;
            }
            buffer[offset + 3] = (byte)value;
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset] = (byte)(value >> 24);
            return sizeof(uint);
        }

        public override int Write(byte[] buffer, int offset, int value)
        {
            return Write(buffer, offset, (uint)value);
        }

        /// <summary>
        /// Each shift brings the next byte into the low 8 bits, and the byte cast drops the rest,
        /// so offset holds bits 56 to 63 and offset + 7 holds bits 0 to 7.
        /// </summary>
        public override int Write(byte[] buffer, int offset, ulong value)
        {
            if (!IsBufferBigEnough(buffer, offset, sizeof(ulong), 
                        out var available))
            {
                return available;
            }
            buffer[offset + 7] = (byte)value;
            buffer[offset + 6] = (byte)(value >> 8);
            buffer[offset + 5] = (byte)(value >> 16);
            buffer[offset + 4] = (byte)(value >> 24);
            buffer[offset + 3] = (byte)(value >> 32);
            buffer[offset + 2] = (byte)(value >> 40);
            buffer[offset + 1] = (byte)(value >> 48);
            buffer[offset] = (byte)(value >> 56);
            return sizeof(ulong);
        }

        public override int Write(byte[] buffer, int offset, long value)
        {
            return Write(buffer, offset, (ulong)value);
        }

        /// <summary>
        /// Inverse of the ulong Write: offset is the most significant byte. Shifts and ORs cannot
        /// overflow, so the checked block never throws.
        /// </summary>
        public override int Read(byte[] buffer, int offset, out ulong value)
        {
            if (!IsBufferBigEnough(buffer, offset, sizeof(ulong), 
                        out var available))
            {
                value = default(ulong);
                return available;
            }
            value = checked((ulong)buffer[offset] << 56 | 
                            (ulong)buffer[offset + 1] << 48 | 
                            (ulong)buffer[offset + 2] << 40 | 
                            (ulong)buffer[offset + 3] << 32 | 
                            (ulong)buffer[offset + 4] << 24 | 
                            (ulong)buffer[offset + 5] << 16 | 
                            (ulong)buffer[offset + 6] << 8 | 
                            buffer[offset + 7]);
            return sizeof(ulong);
        }

        /// <summary>
        /// The cast keeps the 64-bit pattern, so eight 0xFF bytes read as -1 in an unchecked
        /// context.
        /// </summary>
        public override int Read(byte[] buffer, int offset, out long value)
        {
            var readBytes = Read(buffer, offset, out ulong unsignedValue);
            if (readBytes < 0)
            {
                value = 0;
                return readBytes;
            }
            value = (long)unsignedValue;
            return readBytes;
        }

        public override int Read(byte[] buffer, int offset, out uint value)
        {
            if (!IsBufferBigEnough(buffer, offset, sizeof(uint),
                        out var available))
            {
                value = default(uint);
                return available;
            }
            value = checked((uint)buffer[offset] << 24 | 
                (uint)buffer[offset + 1] << 16 | 
                (uint)buffer[offset + 2] << 8 | 
                buffer[offset + 3]);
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

        /// <summary>
        /// aux is at most 0xFFFF, so the checked narrowing to ushort never throws.
        /// </summary>
        public override int Read(byte[] buffer, int offset, out ushort value)
        {
            if (!IsBufferBigEnough(buffer, offset, sizeof(ushort),
                        out var available))
            {
                value = default(ushort);
                return available;
            }
            var aux = (uint) buffer[offset] << 8 | buffer[offset + 1];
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
        /// Checks for eight bytes first, then reinterprets the big-endian-decoded ulong bits as a
        /// double, which reverses the double Write.
        /// </summary>
        public override unsafe int Read(byte[] buffer, int offset, out double value)
        {
            EnsureLittleEndian();
            if (!IsBufferBigEnough(buffer, offset, sizeof(ulong),
                        out var available))
            {
                value = default(double);
                return available;
            }
            var readBytes = Read(buffer, offset, out ulong data);
            value = *(double*)(&data);
            return readBytes;
        }

        /// <summary>
        /// The char is read as one 16-bit UTF-16 code unit in big-endian order.
        /// </summary>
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
