/*
 * Turns log calls into LogEntry records and hands them to a subclass's AppendUnchecked. A message
 * is trimmed and split into one entry per line, and every line of one call shares one timestamp.
 * Start must run before any entry is built, because NewEntry checks it and each entry is built
 * with UtcStartedAt. Appends from one call happen under a single lock, so lines from different
 * calls do not interleave.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Wellano.Logging
{
    public abstract class LoggerBase : ILog
    {
        /// <summary>
        /// One lock per logger instance, taken around the whole split-and-append loop so a
        /// multi-line message stays contiguous.
        /// </summary>
        private readonly object appendLock = new object();

        protected static readonly string[] LineSeparators = new[] { "\r\n", "\n" };

        /// <summary>
        /// Stays false until Start runs, and NewEntry throws InvalidOperationException while it is
        /// false.
        /// </summary>
        private bool hasBeenStarted = false;

        public DateTime UtcStartedAt { get; protected set; }

        protected internal abstract void AppendUnchecked(in LogEntry entry);

        /// <summary>
        /// Drops sub-millisecond ticks; for example 12,345,678 ticks becomes 12,340,000, because
        /// TicksPerMillisecond is 10,000 and integer division truncates.
        /// </summary>
        public static DateTime MillisecondsFloorUtc(in DateTime utc)
        {
            if (DateTimeKind.Utc != utc.Kind)
            {
                throw new ArgumentOutOfRangeException(nameof(utc), "DateTimeKind.Utc required for calculation");
            }

            const long Scale = TimeSpan.TicksPerMillisecond;
            return new DateTime(Scale * (utc.Ticks / Scale), DateTimeKind.Utc);
        }

        /// <summary>
        /// Converts to UTC first, so the Kind check in MillisecondsFloorUtc always passes. Calling
        /// it again simply moves the start time.
        /// </summary>
        public virtual void Start(in DateTime startedAt)
        {
            DateTime utc = startedAt.ToUniversalTime();
            UtcStartedAt = MillisecondsFloorUtc(in utc);
            this.hasBeenStarted = true;
        }

        protected virtual LogEntry NewEntry(in DateTime utcTimestamp, in LogLevel level, in string source, in string message)
        {
            if (!this.hasBeenStarted)
            {
                throw new InvalidOperationException("Logger hasn't been started yet'");
            }

            return LogEntry.New(this.UtcStartedAt, utcTimestamp, level, source, message);
        }

        /// <summary>
        /// Runs lazily, so NewEntry and its started check execute during enumeration, inside the
        /// caller's lock. Runs of CR and LF collapse, so "a\r\n\r\nb\n" yields two entries, "a" and
        /// "b". A whitespace-only message trims to "" and still yields one empty entry.
        /// </summary>
        protected IEnumerable<LogEntry> SplitMessage(string source, string message, DateTime utcTimestamp, LogLevel level)
        {
            var lines = Regex.Split(message.Trim(), @"[\r\n]+");

            foreach (var line in lines)
            {
                yield return this.NewEntry(utcTimestamp, level, source, line);
            }
        }

        /// <summary>
        /// Null or empty messages are dropped without building any entry; whitespace-only messages
        /// are not dropped.
        /// </summary>
        public void Log(in DateTime timestamp, in string source, in LogLevel level, in string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            lock (this.appendLock)
            {
                var utcTimestamp = timestamp.ToUniversalTime();
                foreach (var splitted in this.SplitMessage(source, message, utcTimestamp, level))
                {
                    this.AppendUnchecked(splitted);
                }
            }
        }

        /// <summary>
        /// Formats with the invariant culture, as LogWithSource.FormatAndLog does, and logs at the
        /// current UTC time.
        /// </summary>
        public void Log(string source, LogLevel level, string format, object[] args)
        {
            this.Log(DateTime.UtcNow, in source, in level, string.Format(CultureInfo.InvariantCulture, format, args));
        }

        /// <summary>
        /// With an empty message, the Error line is the exception's full type name; otherwise the
        /// message lines are logged at Error. The exception's ToString lines then follow at Debug,
        /// all under one lock and one timestamp.
        /// </summary>
        public void Log(in string source, in Exception exception, in string message)
        {
            if (exception == null)
            {
                throw new ArgumentNullException(nameof(exception));
            }

            var isMessageEmpty = string.IsNullOrEmpty(message);

            lock (this.appendLock)
            {
                var utcNow = DateTime.UtcNow;

                if (isMessageEmpty)
                {
                    this.AppendUnchecked(this.NewEntry(utcNow, LogLevel.Error, source, exception.GetType().FullName));
                }
                else
                {
                    foreach (var splitted in this.SplitMessage(source, message, utcNow, LogLevel.Error))
                    {
                        this.AppendUnchecked(splitted);
                    }
                }

                foreach (var splitted in this.SplitMessage(source, exception.ToString(), utcNow, LogLevel.Debug))
                {
                    this.AppendUnchecked(splitted);
                }
            }
        }

        /// <summary>
        /// The explicit interface members forward to the public overloads, so both entry points
        /// share the same locking.
        /// </summary>
        void ILog.Log(in DateTime timestamp, in string source, in LogLevel level, in string message)
        {
            this.Log(in timestamp, in source, in level, in message);
        }

        void ILog.Log(in string source, in Exception exception, in string message)
        {
            this.Log(in source, in exception, in message);
        }
    }
}
