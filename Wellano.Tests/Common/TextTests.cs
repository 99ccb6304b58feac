/*
 * Covers the streaming text splitters, which keep partial data between chunks: a CSV line reader
 * fed bytes or chars, line splitters for CR LF or a token, a quote segmenter, and the encoding
 * lists. Each test cuts the input at awkward places and checks that every line or segment appears
 * once and whole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Wellano.Common.Csv;
using Wellano.Common.Encoding;
using Xunit;

namespace Wellano.Tests.Common
{
    public class TextTests
    {
        /// <summary>
        /// Lines are drained after each feed and again after FinalizeReader, which releases the
        /// last line lacking a line end; a further call must then yield nothing.
        /// </summary>
        private static List<string[]> ReadAll(CsvLineReader reader, IEnumerable<Action> feeds)
        {
            var lines = new List<string[]>();
            foreach (var feed in feeds)
            {
                feed();
                // Each line is copied into an array before the next feed.
                lines.AddRange(reader.Lines().Select(line => line.ToArray()));
            }
            reader.FinalizeReader();
            lines.AddRange(reader.Lines().Select(line => line.ToArray()));
            Assert.Empty(reader.Lines());
            return lines;
        }

        [Fact]
        public void CsvBytesInChunksThatSplitCharactersAndLinesGiveEachLineOnce()
        {
            // In UTF-8 the delimiter, ä and € take several bytes each, so three-byte chunks split
            // characters as well as cells and lines.
            byte[] bytes = Encoding.UTF8.GetBytes(
                "h1▼h2\r\nä€▼\"quoted ▼ \"\"cell\"\"\r\nsecond line\"\r\n\"\"▼\r\nlone\nlf\rcr▼last");
            var reader = new CsvLineReader('▼', 2);

            // (bytes.Length + 2) / 3 rounds the chunk count up, and Math.Min shortens the final
            // chunk to what is left.
            var lines = ReadAll(reader, Enumerable.Range(0, (bytes.Length + 2) / 3).Select(i => (Action) (() =>
                reader.Feed(new ArraySegment<byte>(bytes, i * 3, Math.Min(3, bytes.Length - i * 3))))));

            // Doubled quotes in a quoted cell become one quote and its CR LF stays in the cell; a
            // lone LF or CR does not end a line.
            Assert.Equal(new[]
            {
                new[] { "h1", "h2" },
                new[] { "ä€", "quoted ▼ \"cell\"\r\nsecond line" },
                new[] { "", "" },
                new[] { "lone\nlf\rcr", "last" }
            }, lines);
        }

        [Fact]
        public void CsvCharsFromAnOffsetSplitQuotedLinesInOneChunk()
        {
            // The "??" before the data is skipped by the offset; x""y reads as xy, """" as one
            // quote, and the trailing CR LF adds no empty line.
            char[] chars = "??a,b\r\n\"c,d\",e\r\nx\"\"y,\"\"\"\"\r\n".ToCharArray();
            var reader = new CsvLineReader(',', 128);

            var lines = ReadAll(reader, new Action[] { () => reader.Feed(new ArraySegment<char>(chars, 2, chars.Length - 2)) });

            Assert.Equal(new[] { new[] { "a", "b" }, new[] { "c,d", "e" }, new[] { "xy", "\"" } }, lines);
        }

        private static List<string> Split<T>(DataToLines<T> splitter, Func<ArraySegment<T>, IEnumerable<ArraySegment<T>>> split,
            IEnumerable<ArraySegment<T>> chunks, Func<ArraySegment<T>, string> toString)
            where T : unmanaged, IEquatable<T>
        {
            // ToList per chunk converts each chunk's lines before the next chunk is split, and
            // Flush adds what remains as the last line.
            var lines = chunks.SelectMany(chunk => split(chunk).Select(toString).ToList()).ToList();
            lines.Add(toString(splitter.Flush()));
            return lines;
        }

        [Fact]
        public void BytesAndCharsSplitIntoLinesAcrossChunks()
        {
            var bytes = Encoding.ASCII.GetBytes("xxab\r\ncd\r\r\nef\r");
            var byteSplitter = new BytesToLines();
            // Only CR LF ends a line: the lone CRs stay in "cd\r" and "ef\r", the last one coming
            // from Flush.
            Assert.Equal(new[] { "ab", "cd\r", "ef\r" }, Split(byteSplitter, byteSplitter.SplitCrLf,
                new[] { new ArraySegment<byte>(bytes, 2, 6), new ArraySegment<byte>(bytes, 8, 6) },
                s => Encoding.ASCII.GetString(s.Array, s.Offset, s.Count)));

            // The second chunk starts with the LF of a CR LF split between the chunks.
            var chars = "ab\r??\ncd\r\n".ToCharArray();
            var charSplitter = new CharsToLines();
            // After the trailing CR LF, Flush gives an empty last line.
            Assert.Equal(new[] { "ab", "cd", "" }, Split(charSplitter, charSplitter.SplitCrLf,
                new[] { new ArraySegment<char>(chars, 0, 3), new ArraySegment<char>(chars, 5, 5) },
                s => new string(s.Array, s.Offset, s.Count)));
            // A chunk from an offset without a line end remains whole.
            charSplitter.SplitCrLf(new ArraySegment<char>(chars, 3, 2)).ToList();
            Assert.Equal("??", new string(charSplitter.GetRemaining().ToArray()));

            var tokenSplitter = new CharsToLines(';');
            // With a token the splitter ignores CR LF; "b" and "c" join across the chunks and ";;"
            // gives an empty line.
            Assert.Equal(new[] { "a\r\n", "bc", "", "d" }, Split(tokenSplitter, tokenSplitter.SplitToken,
                new[] { new ArraySegment<char>("a\r\n;b".ToCharArray()), new ArraySegment<char>("c;;d".ToCharArray()) },
                s => new string(s.Array, s.Offset, s.Count)));
        }

        [Fact]
        public void QuotesSplitChunksFromTheirOffset()
        {
            var quotes = new CharsToQuotes();
            var segments = new List<string>();
            foreach (var chunk in new[] { "--a\"b", "c\"d" })
            {
                int offset = chunk.StartsWith("--") ? 2 : 0;
                quotes.Feed(new ArraySegment<char>(chunk.ToCharArray(), offset, chunk.Length - offset));
                do
                {
                    quotes.NextSegment();
                    segments.Add(quotes.State + ":" + new string(quotes.Segment.Array, quotes.Segment.Offset, quotes.Segment.Count));
                }
                while (quotes.State != QuotationState.NonQuoteNeedsData && quotes.State != QuotationState.QuoteNeedsData);
            }

            // Each segment ends at a quote or at the end of the data; the two NeedsData states
            // stop the loop so the next chunk can be fed.
            Assert.Equal(new[] { "NonQuoteEnd:a", "QuoteNeedsData:b", "QuoteEnd:c", "NonQuoteNeedsData:d" }, segments);
            // NextSegment before any Feed throws.
            Assert.Throws<InvalidOperationException>(() => new CharsToQuotes().NextSegment());
        }

        [Fact]
        public void EncodingListsHoldStableEncodingsWithAndWithoutPreamble()
        {
            const string text = "Grüße 你好";
            // The list hands back the same instance on each access.
            Assert.Same(TheoEncoding.EncodingsNoPreamble[0], TheoEncoding.EncodingsNoPreamble[0]);
            foreach (var encoding in TheoEncoding.EncodingsNoPreamble)
            {
                Assert.Empty(encoding.GetPreamble());
                Assert.Equal("abc", encoding.GetString(encoding.GetBytes("abc")));
            }
            Assert.Equal(TheoEncoding.EncodingsNoPreamble.Count, TheoEncoding.EncodingsNoPreamble.Select(e => e.EncodingName).Distinct().Count());
            Assert.Equal(TheoEncoding.EncodingsWithPreamble.Count, TheoEncoding.EncodingsWithPreamble.Select(e => e.EncodingName).Distinct().Count());

            // The first encoding with preamble is UTF-8 with its byte order mark.
            Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, TheoEncoding.EncodingsWithPreamble[0].GetPreamble());
            Assert.Equal(new byte[] { 0x84, 0x31, 0x95, 0x33 }, Gb18030WithPreamble.Instance.GetPreamble());
            // Decoding with the no-preamble variant gives the text back, so GetBytes adds no
            // preamble.
            Assert.Equal("abc 你好", Gb18030NoPreamble.Instance.GetString(Gb18030WithPreamble.Instance.GetBytes("abc 你好")));
            Assert.Equal(Encoding.UTF8.GetBytes(text), Utf8NoPreamble.Instance.GetBytes(text));
        }
    }
}
