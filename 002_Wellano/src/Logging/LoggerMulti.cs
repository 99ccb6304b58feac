/*
 * Fans entries out to child loggers: this logger builds each entry once, then appends it to every
 * child directly. The children's own NewEntry and locks are bypassed, and Start restarts this
 * logger and then every child with the same time.
 */
using System;
using System.Collections.Generic;

namespace Wellano.Logging
{
    internal class LoggerMulti : LoggerBase
    {
        private readonly IEnumerable<LoggerBase> loggers;

        public LoggerMulti(IEnumerable<LoggerBase> loggers)
        {
            // The sequence is enumerated again on every append and start, so a lazily computed
            // sequence is re-evaluated each time.
            this.loggers = loggers ?? throw new ArgumentNullException(nameof(loggers));
        }

        protected internal override void AppendUnchecked(in LogEntry entry)
        {
            foreach (var logger in this.loggers)
            {
                logger.AppendUnchecked(in entry);
            }
        }

        public override void Start(in DateTime startedAt)
        {
            base.Start(in startedAt);
            foreach (var logger in this.loggers)
            {
                logger.Start(in startedAt);
            }
        }
    }
}
