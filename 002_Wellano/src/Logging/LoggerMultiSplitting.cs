/*
 * Before building an entry, restarts itself and every child when the entry's timestamp is at least
 * one day past the current start. File children therefore move to a new file once per elapsed day.
 */
using System;
using System.Collections.Generic;

namespace Wellano.Logging
{
    internal sealed class LoggerMultiSplitting : LoggerMulti
    {
        public const int ElapsedSecondsMax = 24 * 60 * 60;

        public LoggerMultiSplitting(IEnumerable<LoggerBase> loggers)
            : base(loggers)
        {
        }

        protected override LogEntry NewEntry(in DateTime utcTimestamp, in LogLevel level, in string source, in string message)
        {
            var elapsed = utcTimestamp - this.UtcStartedAt;

            double totalSeconds = elapsed.TotalSeconds;
            if (ElapsedSecondsMax <= totalSeconds)
            {
                // The new start moves forward by whole days only; for example, an entry 180,000 s
                // after start gives 180000/86400 = 2, so the start advances by 172,800 s.
                var nextStart = this.UtcStartedAt.AddSeconds(checked(ElapsedSecondsMax * (int)(totalSeconds / ElapsedSecondsMax)));
                this.Start(in nextStart);
            }

            return base.NewEntry(in utcTimestamp, in level, in source, in message);
        }
    }
}
