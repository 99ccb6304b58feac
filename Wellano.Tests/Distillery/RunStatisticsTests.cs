/*
 * Tests RunStatistics, the record of one run. Its name comes from the start time in UTC, and it
 * tracks state, row count, duration and the running process. Runs are written to and read from
 * JSON. Reading back restores the data but not the process object, unknown JSON members are
 * skipped, and a processId that was read is written again.
 */
using System;
using System.Diagnostics;
using System.IO;
using Wellano.Distillery.Common;
using Wellano.Json;
using Xunit;

namespace Wellano.Tests.Distillery
{
    public class RunStatisticsTests
    {
        /// <summary>
        /// Round trip through JSON into a new instance built from the same name; ReadJson must
        /// report success.
        /// </summary>
        private static RunStatistics ReadBack(RunStatistics run)
        {
            var read = new RunStatistics(run.Name);
            Assert.True(read.ReadJson(new JsonReader(new StringReader(JsonWriter.ToJson(run)))));
            return read;
        }

        [Fact]
        public void RunIsNamedByItsStartAndWrittenAndReadAsJson()
        {
            var startedAt = new DateTime(2020, 3, 2, 14, 30, 5, 123, DateTimeKind.Utc);
            // The start is given in local time, but the name shows UTC in compact form with
            // milliseconds and a Z.
            var run = new RunStatistics(startedAt.ToLocalTime(), Process.GetCurrentProcess());

            Assert.Equal("20200302T143005.123Z", run.Name);
            Assert.Equal(RunState.Running, run.State);
            Assert.Equal(Process.GetCurrentProcess().Id, run.GetProcess().Id);
            // While the run is going, the process id is written to the JSON.
            Assert.Contains("\"processId\"", Json.Compact(run));

            run.RowsCount = 42;
            run.SetFinished(true);
            RunStatistics read = ReadBack(run);

            Assert.Equal(startedAt, read.StartedAt);
            Assert.Equal(RunState.FinishedNoErrors, read.State);
            Assert.True(read.IsFinished);
            // A run that was read back has no live process, although its times and counts match.
            Assert.Null(read.GetProcess());
            Assert.Equal(42, read.RowsCount);
            // Duration survives the round trip to within one millisecond.
            Assert.True(Math.Abs((run.Duration - read.Duration).TotalMilliseconds) < 1);
            Assert.True(read.Duration > TimeSpan.Zero);
        }

        [Fact]
        public void KilledLegacyAndFakeRuns()
        {
            var run = new RunStatistics(DateTime.UtcNow, null);
            // Killing a run that has no process marks it finished with errors and gives it zero
            // duration.
            run.SetKilled();
            Assert.Equal(RunState.FinishedErrors, run.State);
            Assert.Equal(TimeSpan.Zero, run.Duration);

            // A legacy local start time is stored as UTC, and its JSON holds only the state.
            var legacy = RunStatistics.FromLegacyData(new DateTime(2019, 1, 2, 3, 4, 5, DateTimeKind.Local), RunState.FinishedNoErrors, 0);
            Assert.Equal(new DateTime(2019, 1, 2, 3, 4, 5, DateTimeKind.Local).ToUniversalTime(), legacy.StartedAt);
            Assert.Equal("{\"state\":\"FinishedNoErrors\"}", Json.Compact(legacy));

            var fake = RunStatistics.NewFakeRunForServerLogViewer("20200302T143005.123Z");
            Assert.Equal(RunState.NotAvailable, fake.State);
            Assert.False(fake.IsFinished);
        }

        [Fact]
        public void ReadingRules()
        {
            // A name not in the compact form throws FormatException, and a run without a name
            // throws when Name is read.
            Assert.Throws<FormatException>(() => new RunStatistics("2020-03-02"));
            Assert.Throws<InvalidOperationException>(() => new RunStatistics().Name);

            var run = new RunStatistics("20200302T143005.123Z");
            // JSON null is not accepted: ReadJson returns false.
            Assert.False(run.ReadJson(new JsonReader(new StringReader("null"))));
            // The unknown member "new" is skipped, nested array and object included.
            Assert.True(run.ReadJson(new JsonReader(new StringReader("{\"state\":\"FinishedErrors\",\"new\":[1,{}],\"processId\":7,\"rowsCount\":3}"))));
            Assert.Equal(RunState.FinishedErrors, run.State);
            Assert.Equal(3, run.RowsCount);
            Assert.Contains("\"processId\":7", Json.Compact(run));
        }
    }
}
