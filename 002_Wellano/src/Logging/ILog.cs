using System;

namespace Wellano.Logging
{
    /// <summary>
    /// A log that entries are written to once it has been started.
    /// </summary>
    public interface ILog
    {
        void Start(in DateTime startedAt);

        void Log(in DateTime timestamp, in string source, in LogLevel level, in string message);

        void Log(in string source, in Exception exception, in string message);
    }
}
