using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Wellano.Common.Encoding
{
    /// <summary>Class that allows incremental line scan of byte or char data.</summary>
    /// <remarks>The line ends returned in the line segment are excluded.</remarks>
    /// <typeparam name="T">
    /// The type of data to split. Only the internal number types are supported; trying to use this class with any other
    /// type of data will result in undefined behavior.
    /// </typeparam>
    internal abstract class DataToLines<T>
        where T : unmanaged, IEquatable<T>
    {
        /// <summary>
        /// A single shared empty segment is returned for blank lines and empty results instead of
        /// allocating new ones.
        /// </summary>
        private static readonly ArraySegment<T> emptySegment = new ArraySegment<T>(Array.Empty<T>());

        /// <summary>
        /// Holds the tail of a line that has no line end yet, so it can be joined with the
        /// following input.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1201:ElementsMustAppearInTheCorrectOrder", Justification = "For readability")]
        private readonly ReadBuffer<T> readBuffer = new ReadBuffer<T>();

        private ArraySegment<T> currentSegment = emptySegment;
        /// <summary>
        /// The last element of the previous input, kept so a CR at the end of one segment and an LF
        /// at the start of the next still count as one line end.
        /// </summary>
        private T previous;
        /// <summary>
        /// Index of the last line end found, which GetRemaining uses to return what comes after it.
        /// </summary>
        private int pointer;

        /// <summary>Gets the carriage return in the desired data type.</summary>
        protected abstract T Cr { get; }

        /// <summary>Gets the line feed in the desired data type.</summary>
        protected abstract T Lf { get; }

        /// <summary>Gets the size of the end token in elements.</summary>
        protected abstract int TokenSize { get; }

        /// <summary>Splits a data segment into its lines.</summary>
        /// <param name="segment">
        /// Segment to split into lines.
        /// </param>
        /// <returns>
        /// An enumerable collection of memory slices
        /// </returns>
        /// <remarks>
        /// The end of line after the last complete entry in the yielded line data is consumed. The next call
        /// will consume the next entry of the array if it exists.
        /// </remarks>
        public IEnumerable<ArraySegment<T>> SplitCrLf(ArraySegment<T> segment)
        {
            currentSegment = segment;
            pointer = segment.Offset - 1;
            var arrayCount = segment.Count;

            if (arrayCount == 0)
            {
                yield break;
            }

            var array = segment.Array;
            var lineStart = segment.Offset;
            var arrayEnd = checked(lineStart + arrayCount - 1);
            var j = lineStart;
            T current;

            while (arrayEnd >= j)
            {
                current = array[j];

                // Only a CR directly followed by LF ends a line; a lone CR or a lone LF stays part
                // of the line.
                if (Cr.Equals(previous) && Lf.Equals(current))
                {
                    pointer = j;

                    // The length excludes the CR: for example, with the segment starting at 0,
                    // "ab\r\n" has its LF at 3, which gives a length of 3 - 1 - 0 = 2.
                    var lineLength = j == lineStart ? 0 : j - 1 - lineStart;

                    // Buffered data from earlier input means this line started before this
                    // segment, so the new part is added to it and the whole line is returned as
                    // one new array.
                    if (readBuffer.ElementsCount > 0)
                    {
                        readBuffer.CopyToBuffer(new ArraySegment<T>(array, lineStart, lineLength));
                        var buffered = readBuffer.Flush();
                        // When the CR was the last element of the previous input it sits in the
                        // buffer, so it is dropped here.
                        var lineWithoutCr = j == segment.Offset && buffered.Count > 0
                            ? new T[buffered.Count - 1]
                            : new T[buffered.Count];

                        if (lineWithoutCr.Length != 0)
                        {
                            // BlockCopy counts in bytes, so the element count is scaled by
                            // TokenSize.
                            Buffer.BlockCopy(buffered.Array, buffered.Offset, lineWithoutCr, 0, lineWithoutCr.Length * TokenSize);
                        }

                        yield return new ArraySegment<T>(lineWithoutCr);
                    }
                    else if (lineLength > 0)
                    {
                        yield return new ArraySegment<T>(array, lineStart, lineLength);
                    }
                    else
                    {
                        // Length is zero; yield empty segment
                        yield return emptySegment;
                    }

                    // The next line starts right after the LF.
                    lineStart = j + 1;
                }

                previous = current;
                j++;
            }

            var remainingArrayLength = checked(arrayEnd - lineStart + 1);

            // Any elements after the last line end wait in the buffer until a later call or Flush.
            if (remainingArrayLength > 0)
            {
                readBuffer.CopyToBuffer(new ArraySegment<T>(array, lineStart, remainingArrayLength));
            }
        }

        /// <summary>
        /// Splits data into its lines, searching for the custom token type.
        /// </summary>
        /// <param name="segment">
        /// Segment to split into lines.
        /// </param>
        /// <returns>
        /// An enumerable collection of memory slices
        /// </returns>
        /// <remarks>
        /// The end of line after the last complete entry in the yielded line data is consumed. The next call
        /// will consume the next entry of the array if it exists.
        /// </remarks>
        public IEnumerable<ArraySegment<T>> SplitToken(ArraySegment<T> segment)
        {
            currentSegment = segment;
            pointer = segment.Offset - 1;
            var arrayCount = segment.Count;

            if (arrayCount == 0)
            {
                yield break;
            }

            var array = segment.Array;
            var lineStart = segment.Offset;
            var arrayEnd = checked(lineStart + arrayCount - 1);
            var j = lineStart;

            while (arrayEnd >= j)
            {
                var unit = array[j];

                // Each delimiter ends a line by itself; no pair is needed, so no CR is removed.
                if (Lf.Equals(unit))
                {
                    pointer = j;

                    // For example, with the segment starting at 0, "ab;" has its delimiter at 2,
                    // which gives a length of 2.
                    var lineLength = j == 0 && lineStart == 0 ? 0 : j - lineStart;

                    if (readBuffer.ElementsCount > 0)
                    {
                        readBuffer.CopyToBuffer(new ArraySegment<T>(array, lineStart, lineLength));
                        var buffered = readBuffer.Flush();
                        var lineWithoutToken = new T[buffered.Count];

                        if (lineWithoutToken.Length != 0)
                        {
                            Buffer.BlockCopy(buffered.Array, buffered.Offset, lineWithoutToken, 0, lineWithoutToken.Length * TokenSize);
                        }

                        yield return new ArraySegment<T>(lineWithoutToken);
                    }
                    else if (lineLength > 0)
                    {
                        yield return new ArraySegment<T>(array, lineStart, lineLength);
                    }
                    else
                    {
                        // Length is zero; yield empty segment
                        yield return emptySegment;
                    }

                    lineStart = j + 1;
                }

                previous = unit;
                j++;
            }

            var remainingArrayLength = checked(arrayEnd - lineStart + 1);

            if (remainingArrayLength > 0)
            {
                readBuffer.CopyToBuffer(new ArraySegment<T>(array, lineStart, remainingArrayLength));
            }
        }

        /// <summary>
        /// Flushes the internal buffer, that are bytes that have not been returned in a line.
        /// </summary>
        /// <returns>
        /// An array segment of the flushed characters.
        /// </returns>
        public ArraySegment<T> Flush() => readBuffer.Flush();

        /// <summary>
        /// Gets the remaining elements from The last source segment yield.
        /// </summary>
        /// <returns>
        /// A array segment of the remaining elements.
        /// </returns>
        public ArraySegment<T> GetRemaining()
        {
            ArraySegment<T> remainingSegment;

            if (currentSegment.Count > 0)
            {
                // Returns the elements after the last line end found in the most recent segment;
                // after the first call it returns an empty segment until new input arrives.
                var newIndex = pointer + 1;
                remainingSegment = new ArraySegment<T>(currentSegment.Array, newIndex, currentSegment.Count + currentSegment.Offset - newIndex);
                currentSegment = emptySegment;
            }
            else
            {
                remainingSegment = emptySegment;
            }

            return remainingSegment;
        }
    }
}
