/*
 * Checks the logging stack end to end: loggers that must be started before use, text entries
 * written as elapsed-time lines and parsed back, a fan-out logger, a logger that restarts its
 * children per day and a console logger. Describe reduces an entry to its level letter, source and
 * message so the expected lists stay readable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Wellano.Logging;
using Xunit;

namespace Wellano.Tests.Common
{
    public class LoggingTests
    {
        private static string Describe(LogEntry e) => $"{(char) e.Level} {e.Source}: {e.Message}";

        [Fact]
        public void TextFileEntriesReadBack()
        {
            string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var entries = new List<LogEntry>();
            DateTime startedAt;
            // The logger creates one file in the directory, found below with Single.
            using (var logger = new LoggerTextFile(directory))
            {
                ((ILog) logger).StartNow();
                startedAt = logger.UtcStartedAt;
                logger.Log("params", LogLevel.Info, "Parameter '{0}' overriden (new value: '{1}')", new object[] { "p", 1.5 });
                var log = logger.WithSource("job");
                // The message with an empty line between its lines comes back as one entry per
                // non-empty line.
                log.Warn($"two\r\n\r\nlines");
                // The exception is written as further debug entries after "failed", checked below
                // by searching the rest.
                log.Err($"failed", new InvalidOperationException("boom"));
                log.FormatAndLog(LogLevel.Debug, "{0:N1}", 1234.5);
            }

            using (var stream = File.OpenRead(Directory.GetFiles(directory).Single()))
            {
                // Lines hold time relative to the start, so the reader needs startedAt to rebuild
                // timestamps and sets it on every entry.
                LogEntry.ReadEntriesAsync(stream, startedAt, entries.Add, CancellationToken.None).Wait();
            }
            Directory.Delete(directory, true);

            Assert.Equal(new[]
            {
                "I params: Parameter 'p' overriden (new value: '1.5')",
                "W job: two",
                "W job: lines",
                "E job: failed"
            }, entries.Take(4).Select(Describe));
            Assert.Contains(entries.Skip(4), e => e.Level == LogLevel.Debug && e.Message.Contains("InvalidOperationException: boom"));
            Assert.Equal("D job: 1,234.5", Describe(entries.Last()));
            Assert.All(entries, e => Assert.Equal(startedAt, e.StartedAt));
        }

        [Fact]
        public void ReadingSkipsEmptyLinesAndKeepsTheLastEntryWithoutLineEnd()
        {
            var start = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            string first = LogEntry.New(start, start.AddHours(99).AddMilliseconds(5), LogLevel.Error, "a:b", "x\ny").ToString();
            string last = LogEntry.New(start, start, LogLevel.Warning, null, null).ToString();
            var entries = new List<LogEntry>();

            LogEntry.ReadEntriesAsync(new MemoryStream(Encoding.UTF8.GetBytes(first + "\r\n\r\n" + last)), start,
                entries.Add, CancellationToken.None).Wait();

            // The elapsed 99 hours 5 ms is written as a duration, and the colon in the source and
            // the newline in the message become spaces so the line parses back.
            Assert.Equal("PT99H00M00.005S E a b: x y", first);
            // The blank line between the entries is skipped and the last entry is read without a
            // line end; a null source and message give "W : ".
            Assert.Equal(new[] { "E a b: x y", "W : " }, entries.Select(Describe));
            Assert.Null(entries[1].Source);
            Assert.Equal(start.AddHours(99).AddMilliseconds(5), entries[0].Timestamp);
        }

        [Fact]
        public void EntryRulesRejectWhatCannotBeReadBack()
        {
            var start = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // 100 hours does not fit the hour field, which tops out at 99, so formatting fails.
            Assert.Throws<InvalidOperationException>(() => LogEntry.New(start, start.AddHours(100), LogLevel.Info, "s", "m").ToString());
            // Each entry lies in a longer buffer, as in ReadEntriesAsync, whose following space must not be read.
            foreach (var bad in new[] { "PT00H00M00.000S X s: m", "PT00H00M00.000S I no delimiter", "PT0xH00M00.000S I s: m", "short",
                         "PT00H00M00.000S I src:", "PT00H00M00.000S I :" })
            {
                // Rows: an unknown level letter, no ": " after the source, a non-digit in the
                // hours, a line too short, a source with nothing after its colon inside the
                // segment, and an empty source and message.
                Assert.Throws<ArgumentException>(() => LogEntry.Parse(new ArraySegment<char>((bad + " m").ToCharArray(), 0, bad.Length), start));
            }
            // An empty segment yields null instead of an exception.
            Assert.Null(LogEntry.Parse(new ArraySegment<char>(new char[0]), start));
        }

        [Fact]
        public void LoggersMustBeStartedAndFanOutEntries()
        {
            var first = new List<LogEntry>();
            var second = new List<LogEntry>();
            var multi = new LoggerMulti(new LoggerBase[] { new LoggerCustom(first.Add), new LoggerCustom(second.Add) });
            Assert.Throws<InvalidOperationException>(() => multi.Log(DateTime.UtcNow, "s", LogLevel.Info, "m"));

            multi.Start(DateTime.UtcNow);
            // An entry with an empty message is dropped, so each child receives only the "m"
            // entry.
            multi.Log(DateTime.UtcNow, "s", LogLevel.Info, "");
            multi.Log(DateTime.UtcNow, "s", LogLevel.Info, "m");

            Assert.Equal(new[] { "I s: m" }, first.Select(Describe));
            Assert.Equal(new[] { "I s: m" }, second.Select(Describe));
        }

        [Fact]
        public void SplittingLoggerRestartsItsChildrenEachDay()
        {
            var entries = new List<LogEntry>();
            var child = new LoggerCustom(entries.Add);
            var start = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var logger = new LoggerMultiSplitting(new LoggerBase[] { child });
            logger.Start(start);

            // 2.5 days after a midnight start, the child is restarted at the start of day two, and
            // the entry's elapsed 12 hours counts from that restart.
            logger.Log(start.AddDays(2.5), "s", LogLevel.Info, "m");

            Assert.Equal(start.AddDays(2), child.UtcStartedAt);
            Assert.Equal(TimeSpan.FromHours(12), entries.Single().Elapsed);
        }

        [Fact]
        public void ConsoleLoggerWritesToStandardError()
        {
            // The original error writer is restored in finally so later tests keep their console.
            var error = Console.Error;
            var writer = new StringWriter();
            Console.SetError(writer);
            try
            {
                var logger = new LoggerConsole();
                logger.Start(DateTime.UtcNow);
                ((ILog) logger).WithSource("console").Inform($"hello {1.5}");
            }
            finally
            {
                Console.SetError(error);
            }
            Assert.EndsWith(" I console: hello 1.5" + Environment.NewLine, writer.ToString());
        }
    }
}
