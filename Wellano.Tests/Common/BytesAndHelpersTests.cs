/*
 * Exercises the shared low-level helpers: a growable byte buffer with chosen endianness, base-128
 * integers on streams and arrays, FNV-1a hashing, retrying file access, string and number
 * conversion, a list indexed by name and an async countdown. Each test drives one helper through a
 * traced sequence and checks exact bytes, values or exceptions, so the expected literals double as
 * worked examples of each format.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Threading.Tasks;
using Wellano.Common;
using Wellano.Common.Encoding;
using Xunit;

namespace Wellano.Tests.Common
{
    public class BytesAndHelpersTests
    {
        [Theory]
        [InlineData(true, new byte[] { 1, 2, 3, 4 })]
        [InlineData(false, new byte[] { 4, 3, 2, 1 })]
        public void BufferGrowsAndReadsBackWhatWasWritten(bool bigEndian, byte[] intBytes)
        {
            var buffer = new ByteBufferManager(2,
                bigEndian ? ByteSerializer.Endianness.BigEndian : ByteSerializer.Endianness.LittleEndian);
            var date = new DateTime(2023, 8, 9);
            buffer.Write(0x01020304);
            // The empty array adds no bytes: the string is read straight after the int, at offset
            // 4.
            buffer.Write(new byte[0]);
            buffer.Write("äb", true);
            // Boxed as object, the long is still written as eight bytes, as the offsets and the
            // total below show.
            buffer.Write((object) -5L);
            buffer.Write(date);
            buffer.Write(1.25);

            Assert.Equal(intBytes, buffer.AsSlice().Take(4));
            buffer.Read(0, out int i, out int read);
            buffer.ReadStringPrependedLength(read, out string s, out int sRead);
            buffer.Read(read + sRead, out long l, out int lRead);
            buffer.Read(read + sRead + lRead, out DateTime d, out int dRead);
            buffer.Read(read + sRead + lRead + dRead, out double f, out _);
            Assert.Equal((0x01020304, "äb", -5L, date, 1.25), (i, s, l, d, f));
            // 31 bytes in all: the int, a four-byte length, the three UTF-8 bytes of "äb", the
            // long, four bytes for the date and the double.
            Assert.Equal(4 + 4 + 3 + 8 + 4 + 8, buffer.WriteOffset);
            // Only four bytes remain after that offset, too few for an eight-byte long.
            Assert.Throws<ArgumentOutOfRangeException>(() => buffer.Read(buffer.WriteOffset - 4, out long _, out _));
        }

        [Fact]
        public void Base128IntegersRoundTrip()
        {
            var stream = new MemoryStream();
            // 300 is 0b1_0010_1100: its low seven bits 0x2C get the continuation bit, giving 0xAC,
            // and 300 >> 7 = 2 follows as 0x02.
            stream.Write7BitInt32(300);
            stream.Write7BitInt32(int.MaxValue);
            Assert.Throws<OverflowException>(() => stream.Write7BitInt32(-1));
            stream.Write7BitBigInt(BigInteger.Pow(2, 70) + 1);
            Assert.Equal(new byte[] { 0xAC, 0x02 }, stream.ToArray().Take(2));

            stream.Position = 0;
            Assert.True(stream.TryRead7BitInt32(out int small));
            Assert.True(stream.TryRead7BitInt32(out int max));
            Assert.True(stream.TryRead7BitBigInteger(out BigInteger big));
            Assert.Equal((300, int.MaxValue, BigInteger.Pow(2, 70) + 1), (small, max, big));
            // A lone byte with the continuation bit set promises more data, so the read fails and
            // returns false.
            Assert.False(new MemoryStream(new byte[] { 0x80 }).TryRead7BitInt32(out _));

            var bytes = new byte[11];
            // 64 bits need ten groups of seven; written at offset 1 they fill indexes 1 to 10,
            // nine 0xFF bytes and a final 0x01 holding the top bit.
            Assert.Equal(10, LittleEndianBase128.Write7BitUint64(ulong.MaxValue, bytes, 1));
            Assert.Equal(new byte[] { 0xFF, 0x01 }, bytes.Skip(9));
            Assert.Throws<ArgumentOutOfRangeException>(() => LittleEndianBase128.Write7BitUint64(ulong.MaxValue, bytes, 2));
        }

        [Fact]
        public async Task Fnv1aHashesMatchKnownValues()
        {
            var bytes = Encoding.ASCII.GetBytes("foobar");
            Assert.Equal(0xbf9cf968u, Fnv1aHash32.Calculate("foobar"));
            Assert.Equal(0x85944171f73967e8ul, Fnv1aHash64.Calculate(new ArraySegment<byte>(bytes)));
            Assert.Equal(0xe40c292cu, Fnv1aHash32.Calculate(new MemoryStream(Encoding.ASCII.GetBytes("a"))));
            Assert.Equal(0xbf9cf968u, await Fnv1aHash32.CalculateAsync(new MemoryStream(bytes), default));
            // The string overload matches the ASCII bytes for "foobar", while a char above 0xFF
            // hashes like its low byte followed by its high byte.
            Assert.Equal(Fnv1aHash32.Calculate("\u0141"), Fnv1aHash32.Calculate(new ArraySegment<byte>(new byte[] { 0x41, 0x01 })));
        }

        [Fact]
        public void FilesOpenWithRetryAndExistingFilesAreReported()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "sub", "f.txt");
            // Neither the GUID folder nor "sub" exists yet, so the helper creates the missing
            // directories.
            using (var stream = IoHelper.OpenFileRetryWrite(path, FileMode.CreateNew, FileShare.None))
            {
                stream.WriteByte(1);
            }
            Assert.Throws<FileExistsException>(() => IoHelper.OpenFileRetryWrite(path, FileMode.CreateNew, FileShare.None).Dispose());
            using (var stream = IoHelper.OpenFileRetryAppend(path, FileShare.Read))
            {
                stream.WriteByte(2);
            }
            using (var stream = IoHelper.OpenFileRetryRead(path, FileShare.Read))
            {
                Assert.Equal(2, stream.Length);
            }
            IoHelper.DeleteFileRetry(path);
            Assert.False(File.Exists(path));
            Assert.Throws<ArgumentException>(() => IoHelper.OpenFileRetryAppend("f.txt", FileShare.Read));
            Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(path)), true);
        }

        [Fact]
        public void StringHelpersConvert()
        {
            // An odd-length string is read as if padded with a leading zero, and hex digits are
            // accepted in either case.
            Assert.Equal(new byte[] { 0x0A, 0xBC }, StringHelper.ParseHexString("aBc"));
            Assert.Equal("0ABC", StringHelper.ToHexString(new byte[] { 0x0A, 0xBC }));
            Assert.Throws<ArgumentOutOfRangeException>(() => StringHelper.ParseHexString("0g"));
            Assert.Equal(" a", StringHelper.TrimEndSpace(" a  "));
            Assert.Null(StringHelper.ToUpperTrimNull("  "));
            // The day is folded into the hours, 1 day 2 hours giving 26H, and the other fields are
            // zero-padded.
            Assert.Equal("PT26H03M04.005S", new TimeSpan(1, 2, 3, 4, 5).ToIso8601Duration());
            // The control characters, DEL and the newline are removed, while the no-break space
            // U+00A0 stays.
            Assert.Equal("a\u00a0b", new StringFilter().RemoveControlCharacters("a\u0001\u007f\u0085\u00a0b\n"));
        }

        [Fact]
        public void NumbersParseAsDecimalUntilOnlyDoubleFits()
        {
            Assert.True(Number.TryParse("1.10", NumberStyles.Float, CultureInfo.InvariantCulture, out Number? exact));
            Assert.Equal("1.10", exact.Value.ToString(CultureInfo.InvariantCulture));
            // 1e29 lies above the decimal range, so the value falls back to double.
            Assert.True(Number.TryParse("1e29", NumberStyles.Float, CultureInfo.InvariantCulture, out Number? large));
            Assert.Equal(1e29, (double) large.Value);
            Assert.False(Number.TryParse("x", NumberStyles.Float, CultureInfo.InvariantCulture, out _));
        }

        private sealed class Named : IHasName
        {
            public string Name { get; set; }
        }

        [Fact]
        public void NamedListFindsElementsByNameIgnoringCaseAfterChanges()
        {
            // Traced: [a, b], insert c gives [c, a, b], removing "A" ignoring case gives [c, b],
            // and the swap gives [b, c].
            var list = new NamedList<Named>(new[] { new Named { Name = "a" }, new Named { Name = "b" } });
            list.Insert(0, new Named { Name = "c" });
            list.RemoveAt("A");
            list.SwitchPlaces(0, 1);

            Assert.Equal(new[] { "b", "c" }, list.Select(n => n.Name));
            Assert.Equal(1, list.NameToIndex("C"));
            Assert.Throws<ArgumentException>(() => list.Add(new Named { Name = "B" }));
            // Assigning "C" at index 0 clashes with the "C" at index 1; the next assertion shows
            // the failed set left the name index unchanged.
            Assert.Throws<ArgumentException>(() => list[0] = new Named { Name = "C" });
            Assert.Equal(0, list.NameToIndex("b"));
            Assert.Throws<KeyNotFoundException>(() => list["a"]);
            Assert.False(list.TryGetValue("a", out _));
        }

        [Fact]
        public async Task CountdownCompletesAtZeroAndRefusesToGoBelow()
        {
            // Traced: 1, increment to 2, decrement to 1 (still waiting), decrement to 0
            // (completes); one more decrement throws.
            var countdown = new AsyncCountdown(1);
            countdown.Increment();
            countdown.Decrement();
            Assert.False(countdown.WaitForZeroAsync().IsCompleted);
            countdown.Decrement();
            await countdown.WaitForZeroAsync();
            Assert.Throws<InvalidOperationException>(() => countdown.Decrement());
        }
    }
}
