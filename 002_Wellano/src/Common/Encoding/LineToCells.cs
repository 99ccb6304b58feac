/*
 * Splits one line of characters into cells at a single delimiter character; each cell is a segment
 * into the line's own array, not a copy. The one list is cleared and refilled on every call, so a
 * returned list stays valid only until the next call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Wellano.Common.Encoding
{
    internal sealed class LineToCells
    {
        [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1201:ElementsMustAppearInTheCorrectOrder", Justification = "For readability")]
        private readonly List<ArraySegment<char>> cells = new List<ArraySegment<char>>(64);

        /// <summary>Splits the given line into cells, using the given delimiter.</summary>
        /// <param name="line">The line as it was read from disk.</param>
        /// <param name="delimiter">The delimiter to split at.</param>
        /// <returns>A list with cells.</returns>
        public IList<ArraySegment<char>> SplitDelimiter(ArraySegment<char> line, char delimiter)
        {
            cells.Clear();
            var lineArray = line.Array;

            // An empty line or one with no array yields zero cells, not one empty cell.
            if (line.Count == 0 || lineArray == null)
            {
                return cells;
            }

            var lineStart = line.Offset;
            var lineEnd = checked(lineStart + line.Count - 1);
            var cellStart = lineStart;

            for (var i = lineStart; lineEnd >= i; i = checked(i + 1))
            {
                if (lineArray[i] == delimiter)
                {
                    var segment = new ArraySegment<char>(lineArray, cellStart, checked(i - cellStart));
                    cells.Add(segment);
                    cellStart = checked(i + 1);
                }
            }

            // Text after the last delimiter, or the whole line if none was found, becomes the
            // final cell.
            if (cellStart <= lineEnd)
            {
                var segmentWithWhitespace =
                    new ArraySegment<char>(lineArray, cellStart, checked(lineEnd - cellStart + 1));
                cells.Add(segmentWithWhitespace);
            }
            else if (cellStart == checked(lineEnd + 1))
            {
                // The line ended with the delimiter, so "a," yields "a" plus an empty cell placed
                // at the delimiter's index.
                cells.Add(new ArraySegment<char>(lineArray, checked(cellStart - 1), 0));
            }

            return cells;
        }
    }
}
