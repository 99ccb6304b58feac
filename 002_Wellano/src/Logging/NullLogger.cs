/*
 * Implements ILog with empty methods, so every message, exception and start call is discarded
 * without checking its arguments.
 */
using System;

namespace Wellano.Logging
{
    internal sealed class NullLogger : ILog
    {
        public void Log(in DateTime timestamp, in string source, in LogLevel level, in string message)
        {
        }

        public void Log(in string source, in Exception exception, in string message)
        {
        }

        public void Start(in DateTime startedAt)
        {
        }
    }
}
