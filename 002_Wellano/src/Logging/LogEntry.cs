/*
 * Represents one log line as a UTC start time plus an elapsed offset kept to the millisecond, a
 * level, an optional source and a message, and turns it into a single text line and back. New and
 * the string constructor clean the text so that ToString output can be read back: colons in the
 * source and newlines in the message become spaces. Parse checks the fixed-width header, takes the
 * first colon after it as the source delimiter and copies source and message out of the char
 * buffer. ReadEntriesAsync reads bytes, turns them into lines and hands each parsed entry to a
 * callback.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using Wellano.Common;
using Wellano.Common.Encoding;
using Wellano.SyntacticSugar;

namespace Wellano.Logging
{
    public sealed class LogEntry
    {
        /// <summary>
        /// One shared instance is thrown for every format failure in Parse, so each failure carries
        /// the same message and parameter name.
        /// </summary>
        private static readonly ArgumentException ParseException =
            new ArgumentException("Cannot parse entry", "entrySegment");

        /// <summary>
        /// Used by Parse. Each segment is copied into a new string, so the entry no longer refers
        /// to the reading buffer afterwards. A missing source stays null and a missing message
        /// becomes empty. No characters are replaced here, because Parse never yields a source that
        /// holds a colon.
        /// </summary>
        private LogEntry(
            DateTime startedAt,
            TimeSpan elapsed,
            LogLevel level,
            ArraySegment<char>? source,
            ArraySegment<char>? message)
        {
            StartedAt = NormalizeStartedAt(startedAt);
            Elapsed = elapsed;
            Level = level;
            Source = source.HasValue ? new string(source.Value.Array, source.Value.Offset, source.Value.Count) : null;
            Message = message.HasValue
                ? new string(message.Value.Array, message.Value.Offset, message.Value.Count)
                : string.Empty;
        }

        /// <summary>
        /// Used by New. Elapsed is rebuilt from its parts down to milliseconds, which drops
        /// sub-millisecond ticks. Colons in the source become spaces because Parse takes the first
        /// colon after the header as the delimiter. Newlines in the message become spaces so the
        /// entry stays on one line.
        /// </summary>
        private LogEntry(
            DateTime startedAt,
            TimeSpan elapsed,
            LogLevel level,
            string source,
            string message)
        {
            StartedAt = NormalizeStartedAt(startedAt);
            Elapsed = new TimeSpan(elapsed.Days, elapsed.Hours, elapsed.Minutes, elapsed.Seconds, elapsed.Milliseconds);
            Level = level;
            Source = string.IsNullOrEmpty(source) ? null : source.Replace(':', ' ');
            Message = string.IsNullOrEmpty(message) ? string.Empty : message.Replace('\n', ' ');
        }

        public DateTime StartedAt { get; private set; }

        public TimeSpan Elapsed { get; private set; }

        /// <summary>
        /// Derived on each read: a StartedAt of 10:00:00.000 with an Elapsed of 1h 2m 3.456s gives
        /// 11:02:03.456.
        /// </summary>
        public DateTime Timestamp => StartedAt + Elapsed;

        public LogLevel Level { get; private set; }

        public string Source { get; private set; }

        public string Message { get; private set; }

        private static DateTime NormalizeStartedAt(DateTime value)
        {
            // Both Local and Unspecified kinds go through ToUniversalTime, which treats
            // Unspecified as local time.
            if (value.Kind != DateTimeKind.Utc)
            {
                value = value.ToUniversalTime();
            }

            // get rid of .Ticks (100ns precision) by re-creating with .Milliseconds
            return new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second,
                value.Millisecond, value.Kind);
        }

        public static LogEntry New(
            DateTime startedAt,
            DateTime timestamp,
            LogLevel level,
            string source,
            string message)
        {
            // Both times are converted to UTC before subtracting, so inputs of different kinds
            // give the right offset. A timestamp earlier than startedAt gives a negative Elapsed.
            var utcStartedAt = startedAt.ToUniversalTime();
            var elapsed = timestamp.ToUniversalTime() - utcStartedAt;
            return new LogEntry(utcStartedAt, elapsed, level, source, message);
        }

        public override string ToString()
        {
            var duration = Elapsed;

            // The hours counted across days must fit the two hour digits that Parse reads. For
            // example, 4 days 4 hours gives 100 and throws, while 99h 59m passes.
            if (99 < checked(duration.Days * 24 + duration.Hours))
            {
                throw new InvalidOperationException("Max. 99h supported");
            }

            // The source is followed directly by a colon and a space. A null source puts the colon
            // right after the level's space, and Parse reads that back as an empty source.
            return string.Format(
                CultureInfo.InvariantCulture,
                "{0} {1} {2}: {3}",
                duration.ToIso8601Duration(),
                (char) Level,
                Source,
                Message);
        }

        public static LogEntry Parse(ArraySegment<char> entrySegment, DateTime startedAt)
        {
            // assert non-empty entry
            int entryLength = entrySegment.Count;
            if (0 == entryLength)
            {
                // Empty input gives null rather than an error. ReadEntriesAsync never passes empty
                // segments, so only direct callers see this.
                return null;
            }

            // assert sufficient space for header and the delimiter with its padding space
            if (20 > entryLength)
            {
                // 20 is the 18-char header plus the colon and its space. For example,
                // "PT00H00M01.500S I : " is the shortest accepted entry and parses to a null
                // source and an empty message.
                throw ParseException;
            }

            int entryOffset = entrySegment.Offset;
            char[] chars = entrySegment.Array;

            // header is PThhHmmMss.sssS, a space, the level and a space
            char c00 = chars[entryOffset];
            // The length check above guarantees that indexes 0 to 17 lie inside the segment.
            // checked turns an offset sum past int.MaxValue into an OverflowException.
            char c01 = chars[checked(entryOffset + 1)];
            char c02 = chars[checked(entryOffset + 2)];
            char c03 = chars[checked(entryOffset + 3)];
            char c04 = chars[checked(entryOffset + 4)];
            char c05 = chars[checked(entryOffset + 5)];
            char c06 = chars[checked(entryOffset + 6)];
            char c07 = chars[checked(entryOffset + 7)];
            char c08 = chars[checked(entryOffset + 8)];
            char c09 = chars[checked(entryOffset + 9)];
            char c10 = chars[checked(entryOffset + 10)];
            char c11 = chars[checked(entryOffset + 11)];
            char c12 = chars[checked(entryOffset + 12)];
            char c13 = chars[checked(entryOffset + 13)];
            char c14 = chars[checked(entryOffset + 14)];
            char c15 = chars[checked(entryOffset + 15)];
            char c16 = chars[checked(entryOffset + 16)];
            char c17 = chars[checked(entryOffset + 17)];
            // @formatter:off
            if ('P' != c00
                || 'T' != c01
                || !c02.IsAsciiDigit()
                || !c03.IsAsciiDigit()
                || 'H' != c04
                || !c05.IsAsciiDigit()
                || !c06.IsAsciiDigit()
                || 'M' != c07
                || !c08.IsAsciiDigit()
                || !c09.IsAsciiDigit()
                || '.' != c10
                || !c11.IsAsciiDigit()
                || !c12.IsAsciiDigit()
                || !c13.IsAsciiDigit()
                || 'S' != c14
                || ' ' != c15
                || ' ' != c17)
            {
                throw ParseException;
            }

            // The level char must be one of four letters, because it is cast straight to LogLevel
            // further down.
            if
                ('D' != c16
                && 'E' != c16
                && 'I' != c16
                && 'W' != c16)
            {
                throw ParseException;
            }
            // @formatter:on

            // assert existence of delimiter
            int sourceOffset = checked(entryOffset + 18);
            int delimiterIndexEnd = checked(entryOffset + entryLength);
            int delimiterIndex;
            // Scans for the first colon from the source start, so a source can hold no colon but a
            // message can.
            for (delimiterIndex = sourceOffset; delimiterIndexEnd > delimiterIndex; delimiterIndex++)
            {
                if (':' == chars[delimiterIndex])
                {
                    break;
                }
            }

            // The loop ran to the end of the segment without finding a colon.
            if (delimiterIndexEnd == delimiterIndex)
            {
                throw ParseException;
            }

            // assert delimiter is next to the our padding space, inside the entry
            if (delimiterIndexEnd == checked(delimiterIndex + 1) || ' ' != chars[checked(delimiterIndex + 1)])
            {
                // Rejects a colon in the last position, or one not followed by the space that
                // ToString writes after it.
                throw ParseException;
            }

            // Builds the offset from the digit groups. For example, PT01H02M03.456S gives 1h 2m
            // 3.456s. Two hour digits keep it below 100 hours.
            TimeSpan elapsed = checked(new TimeSpan(
                0,
                c02.AsciiDigitToInt() * 10 + c03.AsciiDigitToInt(),
                c05.AsciiDigitToInt() * 10 + c06.AsciiDigitToInt(),
                c08.AsciiDigitToInt() * 10 + c09.AsciiDigitToInt(),
                c11.AsciiDigitToInt() * 100 + c12.AsciiDigitToInt() * 10 + c13.AsciiDigitToInt()));

            var level = (LogLevel) c16;

            // entryLength is reused here to hold the source length. Zero means the colon came
            // straight after the header, and the source stays null.
            ArraySegment<char>? source = 0 < (entryLength = delimiterIndex - sourceOffset)
                ? new ArraySegment<char>(chars, sourceOffset, entryLength)
                : default(ArraySegment<char>?);

            // The message starts after the colon and its space. If nothing follows, message is
            // null and the constructor turns it into an empty string.
            var messageOffset = checked(delimiterIndex + 2);
            ArraySegment<char>? message = 0 < (entryLength = delimiterIndexEnd - messageOffset)
                ? new ArraySegment<char>(chars, messageOffset, entryLength)
                : default(ArraySegment<char>?);

            return new LogEntry(
                startedAt,
                elapsed,
                level,
                source,
                message);
        }

        /// <summary>
        /// Reads the stream in 64 KiB chunks until a read returns 0 bytes. Each chunk is decoded
        /// and split into lines, and processEntry is called with one parsed entry per non-empty
        /// line, so it never receives null. A line that fails to parse throws out of the returned
        /// task and stops reading. Cancellation is handled by ReadAsync and checked before each
        /// parse, but not before the final flushed entry.
        /// </summary>
        public static Task ReadEntriesAsync(
            Stream stream,
            DateTime startedAt,
            Action<LogEntry> processEntry,
            CancellationToken cancellationToken)
        {
            return Await();

            async Task Await()
            {
                var bytes = new byte[65536];
                var converter = new BytesToChars(1024 * 1024);
                var splitter = new CharsToLines();

                while (true)
                {
                    int length = await stream.ReadAsync(
                        bytes,
                        0,
                        bytes.Length,
                        cancellationToken);

                    if (0 == length)
                    {
                        break;
                    }

                    var chars = converter.Decode(new ArraySegment<byte>(bytes, 0, length));
                    foreach (var line in splitter.SplitCrLf(chars))
                    {
                        // Empty lines hold no entry and are skipped.
                        if (0 == line.Count)
                        {
                            continue;
                        }

                        cancellationToken.ThrowIfCancellationRequested();
                        processEntry(Parse(line, startedAt));
                    }
                }

                // missed entry
                ArraySegment<char> lastEntry = splitter.Flush();
                // Flush is called only after the stream has ended, and a non-empty result is
                // parsed as one last entry.
                if (0 < lastEntry.Count)
                {
                    processEntry(Parse(lastEntry, startedAt));
                }
            }
        }
    }
}
