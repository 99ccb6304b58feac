/*
 * Writes each formatted entry as one line to standard error; LoggerBase supplies the locking and
 * line splitting.
 */
using System;

namespace Wellano.Logging
{
    internal sealed class LoggerConsole : LoggerBase
    {
        protected internal override void AppendUnchecked(in LogEntry entry)
        {
            Console.Error.WriteLine(entry.ToString());
        }
    }
}
