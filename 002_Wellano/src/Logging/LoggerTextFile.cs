/*
 * Writes entries to a text file in an absolute directory, named from the start time. Start appends
 * to the file for that start and reopens only when the floored start changes. StartWithNewFile
 * instead creates the first unused name at or after the current time. Every entry is written with
 * CR LF and flushed at once, and Dispose closes the writer and stream.
 */
using System;
using System.Globalization;
using System.IO;
using Wellano.Common;
using Encoding = Wellano.Common.Encoding;

namespace Wellano.Logging
{
    internal class LoggerTextFile : LoggerBase, IDisposable
    {
        private readonly string directory;

        private FileStream fileStream;

        private StreamWriter writer;

        public LoggerTextFile(string directory)
        {
            if (!Path.IsPathRooted(directory))
            {
                throw new ArgumentException("must be an absolute path", nameof(directory));
            }

            this.directory = directory;
        }

        /// <summary>
        /// Formats the timestamp as given, with no UTC conversion, into the pattern
        /// yyyyMMddTHHmmss.fffZ.log, so names differ only at millisecond resolution.
        /// </summary>
        private string ToPath(DateTime timestamp)
        {
            return Path.Combine(this.directory, timestamp.ToString(
                "yyyyMMdd'T'HHmmss'.'fff'Z''.log'", CultureInfo.InvariantCulture));
        }

        private void OpenAppend(string path)
        {
            this.fileStream = IoHelper.OpenFileRetryAppend(path, FileShare.Read);
            this.writer = new StreamWriter(this.fileStream, Encoding.Utf8NoPreamble.Instance) { NewLine = "\r\n" };
        }

        public override void Start(in DateTime startedAt)
        {
            // Captured before base.Start overwrites UtcStartedAt, so the open file is kept when
            // the floored start has not changed.
            DateTime previousStart = this.UtcStartedAt;
            base.Start(in startedAt);

            if (null != this.fileStream)
            {
                if (this.UtcStartedAt == previousStart)
                {
                    // unchanged start time: nothing to do
                    return;
                }

                this.CloseFile();
            }

            string path = this.ToPath(this.UtcStartedAt);
            this.OpenAppend(path);
        }

        /// <summary>
        /// Probes names one millisecond apart until one does not exist, then creates it with
        /// CreateNew. If that still reports FileExistsException, probing resumes. It calls
        /// base.Start rather than Start, so the path-based reopen is skipped.
        /// </summary>
        public void StartWithNewFile()
        {
            this.CloseFile();
            DateTime timestamp = DateTime.UtcNow;

            bool created = false;
            while (!created)
            {
                while (File.Exists(ToPath(timestamp)))
                {
                    timestamp = timestamp.AddMilliseconds(1);
                }

                try
                {
                    this.fileStream = IoHelper.OpenFileRetryWrite(ToPath(timestamp), FileMode.CreateNew, FileShare.Read);
                    created = true;
                }
                catch (FileExistsException)
                {
                }
            }

            base.Start(in timestamp);
            this.writer = new StreamWriter(this.fileStream, Encoding.Utf8NoPreamble.Instance) { NewLine = "\r\n" };
        }

        protected internal override void AppendUnchecked(in LogEntry entry)
        {
            // Entries end with CR LF on every platform, as LogEntry.ReadEntriesAsync splits them.
            this.writer.WriteLine(entry.ToString());
            // Flushing after every entry pushes each line to the file immediately instead of
            // holding it in the writer's buffer.
            this.writer.Flush();
        }

        protected void CloseFile()
        {
            // The writer is disposed before the stream, and both are nulled so the next Start sees
            // no open file and opens a new one.
            this.writer?.Dispose();
            this.writer = null;

            this.fileStream?.Dispose();
            this.fileStream = null;
        }

        public void Dispose()
        {
            this.CloseFile();
        }
    }
}
