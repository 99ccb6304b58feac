using System;
using System.Collections.Generic;
using System.Text;
using Wellano.Common.Encoding;

namespace Wellano.Common.Csv
{
    /// <summary>
    /// Reads delimited text that arrives in chunks. Lines end at CR LF; a quoted cell may hold the
    /// delimiter, doubled quotes and line breaks. Chunk boundaries may split a character or a line.
    /// </summary>
    public sealed class CsvLineReader
    {
        private readonly char delimiter;
        private readonly int cellsCapacity;
        private readonly BytesToChars bytesToChars = new BytesToChars(65536);
        private readonly CharsToLines charsToLines = new CharsToLines();
        private readonly LineToCells lineToCells = new LineToCells();
        private readonly Queue<List<string>> completedLines = new Queue<List<string>>();
        private readonly StringBuilder cell = new StringBuilder();

        /// <summary>
        /// A line whose quote is still open at its CR LF, so the line break belongs to a cell and
        /// the following line continues it; null while no quote is open.
        /// </summary>
        private StringBuilder openLine;

        /// <param name="delimiter">The character between cells.</param>
        /// <param name="cellsCapacity">The expected number of cells in a line.</param>
        public CsvLineReader(char delimiter, int cellsCapacity)
        {
            this.delimiter = delimiter;
            this.cellsCapacity = cellsCapacity;
        }

        /// <summary>
        /// Feeds the next chunk of UTF-8 bytes.
        /// </summary>
        public void Feed(ArraySegment<byte> bytes) => Feed(bytesToChars.Decode(bytes));

        /// <summary>
        /// Feeds the next chunk of characters.
        /// </summary>
        public void Feed(ArraySegment<char> chars)
        {
            foreach (var line in charsToLines.SplitCrLf(chars))
            {
                AddLine(line);
            }
        }

        /// <summary>
        /// Completes the last line, which has no line end, at the end of the data.
        /// </summary>
        public void FinalizeReader()
        {
            var rest = charsToLines.Flush();
            if (openLine != null)
            {
                openLine.Append("\r\n").Append(rest.Array, rest.Offset, rest.Count);
                ParseLine(new ArraySegment<char>(openLine.ToString().ToCharArray()));
                openLine = null;
            }
            else if (0 < rest.Count)
            {
                ParseLine(rest);
            }
        }

        /// <summary>
        /// Yields each completed line once, as its list of cells.
        /// </summary>
        public IEnumerable<List<string>> Lines()
        {
            while (0 < completedLines.Count)
            {
                yield return completedLines.Dequeue();
            }
        }

        private static bool HasOddQuotes(ArraySegment<char> line)
        {
            bool isOdd = false;
            for (int i = line.Offset, end = line.Offset + line.Count; end > i; i++)
            {
                if ('"' == line.Array[i])
                {
                    isOdd = !isOdd;
                }
            }
            return isOdd;
        }

        /// <summary>
        /// Joins lines whose quote is open with the ones after them, then parses the whole line.
        /// </summary>
        private void AddLine(ArraySegment<char> line)
        {
            bool isOdd = HasOddQuotes(line);
            if (openLine == null)
            {
                if (isOdd)
                {
                    openLine = new StringBuilder().Append(line.Array, line.Offset, line.Count);
                }
                else
                {
                    ParseLine(line);
                }
                return;
            }

            openLine.Append("\r\n").Append(line.Array, line.Offset, line.Count);
            if (isOdd)
            {
                ParseLine(new ArraySegment<char>(openLine.ToString().ToCharArray()));
                openLine = null;
            }
        }

        /// <summary>
        /// Splits a whole line into quoted and unquoted segments, and the unquoted ones at the
        /// delimiter.
        /// </summary>
        private void ParseLine(ArraySegment<char> line)
        {
            var cells = new List<string>(cellsCapacity);
            var quotes = new CharsToQuotes();
            quotes.Feed(line);
            cell.Clear();
            bool isAfterQuote = false;
            do
            {
                quotes.NextSegment();
                var segment = quotes.Segment;
                var state = quotes.State;
                if (QuotationState.QuoteEnd == state || QuotationState.QuoteNeedsData == state)
                {
                    cell.Append(segment.Array, segment.Offset, segment.Count);
                    isAfterQuote = true;
                    continue;
                }

                if (0 == segment.Count)
                {
                    // Nothing between a closing and an opening quote: a doubled quote in a cell.
                    if (isAfterQuote && QuotationState.NonQuoteEnd == state)
                    {
                        cell.Append('"');
                    }
                }
                else
                {
                    var parts = lineToCells.SplitDelimiter(segment, delimiter);
                    for (int i = 0; parts.Count > i; i++)
                    {
                        if (0 < i)
                        {
                            cells.Add(cell.ToString());
                            cell.Clear();
                        }
                        cell.Append(parts[i].Array, parts[i].Offset, parts[i].Count);
                    }
                }
                isAfterQuote = false;
            }
            while (QuotationState.NonQuoteNeedsData != quotes.State && QuotationState.QuoteNeedsData != quotes.State);

            cells.Add(cell.ToString());
            completedLines.Enqueue(cells);
        }
    }
}
