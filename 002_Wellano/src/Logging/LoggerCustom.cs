/*
 * Hands each entry to a caller-supplied delegate, which runs inside LoggerBase's lock. A null
 * delegate is rejected at construction.
 */
using System;

namespace Wellano.Logging
{
    internal sealed class LoggerCustom : LoggerBase
    {
        private readonly Action<LogEntry> append;

        public LoggerCustom(Action<LogEntry> append)
        {
            this.append = append ?? throw new ArgumentNullException(nameof(append));
        }

        protected internal override void AppendUnchecked(in LogEntry entry)
        {
            this.append(entry);
        }
    }
}
