/*
 * Helpers that wrap arrays, strings and a MemoryStream's buffer as ArraySegment views, and write
 * such segments to streams. The string overload copies the characters, while the array overloads
 * share the given array.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Wellano.SyntacticSugar
{
    internal static class ArrayExtensions
    {
        public static readonly ArraySegment<byte> EmptySegment = new ArraySegment<byte>(Array.Empty<byte>());

        public static ArraySegment<T> AsSegment<T>(this T[] array) where T : struct
            => new ArraySegment<T>(array, 0, array.Length);

        /// <summary>
        /// A start beyond the array end gives a negative length, which the ArraySegment constructor
        /// rejects.
        /// </summary>
        public static ArraySegment<T> AsSegment<T>(this T[] array, int start) where T : struct
            => new ArraySegment<T>(array, start, checked(array.Length - start));

        public static ArraySegment<T> AsSegment<T>(this T[] array, int start, int length) where T : struct
            => new ArraySegment<T>(array, start, length);

        public static ArraySegment<char> AsSegment(this string s)
        {
            var cs = s.ToCharArray();
            return new ArraySegment<char>(cs, 0, cs.Length);
        }

        /// <summary>
        /// GetBuffer can return more bytes than were written, so the view is cut to Length. The
        /// checked cast throws instead of wrapping if Length is larger than int.MaxValue.
        /// </summary>
        public static ArraySegment<byte> GetContentView(this MemoryStream ms)
            => new ArraySegment<byte>(ms.GetBuffer(), 0, checked((int) ms.Length));

        public static void Write<T>(this T s, ArraySegment<byte> bytes) where T : Stream
            => s.Write(bytes.Array, bytes.Offset, bytes.Count);

        public static Task WriteAsync<T>(this T s, ArraySegment<byte> bytes, CancellationToken cancellationToken)
            where T : Stream
        {
            return s.WriteAsync(bytes.Array, bytes.Offset, bytes.Count, cancellationToken);
        }
    }
}
