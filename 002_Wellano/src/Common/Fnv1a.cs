#nullable enable
namespace Wellano.Common
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// 32-bit FNV-1a: each byte is XORed into the state, which is then multiplied by the prime,
    /// wrapping modulo 2^32.
    /// </summary>
    internal sealed class Fnv1aHash32 : Fnv1aHashBase<uint>
    {
        protected override uint OffsetBasis => 2166136261;

        protected override uint FnvPrime => 16777619;

        /// <summary>
        /// XOR before multiply is what makes this FNV-1a rather than FNV-1; swapping the order
        /// changes every hash.
        /// </summary>
        protected override void Append(in byte value) =>
            Current = (Current ^ value) * this.FnvPrime;

        /// <param name="readAsync">
        /// If the returned <see cref="ArraySegment{Byte}"/> has <see cref="ArraySegment{Byte}.Count"/> equal to
        /// zero it stops reading.
        /// </param>
        public static async Task<uint> CalculateAsync(
                Func<Task<ArraySegment<byte>>> readAsync)
        {
            var hash = new Fnv1aHash32();
            return await hash.GetHash(readAsync);
        }

        public static async Task<uint> CalculateAsync(
                Stream stream,
                CancellationToken ct)
        {
            var hash = new Fnv1aHash32();
            return await hash.GetHash(stream, ct);
        }

        /// <summary>
        /// Reads the stream to its end and disposes it when finished, so the caller cannot keep
        /// using it.
        /// </summary>
        public static uint Calculate(in Stream streamContent)
        {
            var hash = new Fnv1aHash32();
            return hash.GetHash(streamContent);
        }

        /// <summary>
        /// Hashes the low byte of each char plus the high byte only when non-zero, so this is not
        /// the hash of any standard text encoding.
        /// </summary>
        public static uint Calculate(in string text)
        {
            var hash = new Fnv1aHash32();
            return hash.GetHash(text);
        }

#pragma warning disable 1734
        /// <summary>The bytes to be computed.</summary>
        /// <param name="bytes">
        /// if the <see cref="ArraySegment{Byte}.Array">bytes.Array</see> is null or
        /// bytes.Array.Length &lt;= bytes.Offset + bytes.Count, pay attention it will cause unexpected exception.
        /// </param>
        public static uint Calculate(ArraySegment<byte> bytes)
        {
            var hash = new Fnv1aHash32();
            return hash.GetHash(bytes);
        }
    }

    /// <summary>
    /// 64-bit FNV-1a, with the same steps as the 32-bit version but a wider basis and prime;
    /// products wrap modulo 2^64.
    /// </summary>
    internal sealed class Fnv1aHash64 : Fnv1aHashBase<ulong>
    {
        protected override ulong OffsetBasis => 14695981039346656037;

        protected override ulong FnvPrime => 1099511628211;

        protected override void Append(in byte value) =>
            Current = (Current ^ value) * this.FnvPrime;

        /// <param name="readAsync">
        /// If the returned <see cref="ArraySegment{Byte}"/> has <see cref="ArraySegment{Byte}.Count"/> equal to
        /// zero it stops reading.
        /// </param>
        public static async Task<ulong> CalculateAsync(
                Func<Task<ArraySegment<byte>>> readAsync)
        {
            var hash = new Fnv1aHash64();
            return await hash.GetHash(readAsync);
        }

        public static async Task<ulong> CalculateAsync(
                Stream stream,
                CancellationToken ct)
        {
            var hash = new Fnv1aHash64();
            return await hash.GetHash(stream, ct);
        }

        /// <summary>
        /// Consumes and disposes the stream, like the 32-bit version.
        /// </summary>
        public static ulong Calculate(in Stream streamContent)
        {
            var hash = new Fnv1aHash64();
            return hash.GetHash(streamContent);
        }

        /// <summary>
        /// Same char-to-byte rule as the 32-bit text hash, so results differ from hashing UTF-8 or
        /// UTF-16 bytes.
        /// </summary>
        public static ulong Calculate(in string text)
        {
            var hash = new Fnv1aHash64();
            return hash.GetHash(text);
        }

#pragma warning disable 1734
        /// <summary>The bytes to be computed.</summary>
        /// <param name="bytes">
        /// if the <see cref="ArraySegment{Byte}.Array">bytes.Array</see> is null or
        /// bytes.Array.Length &lt;= bytes.Offset + bytes.Count, pay attention it will cause unexpected exception.
        /// </param>
        public static ulong Calculate(ArraySegment<byte> bytes)
        {
            var hash = new Fnv1aHash64();
            return hash.GetHash(bytes);
        }
    }
}
