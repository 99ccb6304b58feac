/*
 * Binds an ILog to one fixed source string so callers can log without repeating it. Every method
 * stamps the current UTC time, formats text with the invariant culture and hands the result to the
 * wrapped log. The level helpers all go through Log. The exception overloads use the log's
 * exception method instead, which in LoggerBase decides the levels itself.
 */
using System;
using System.Globalization;

namespace Wellano.Logging
{
    internal readonly struct LogWithSource
    {
        private readonly ILog log;

        private readonly string source;

        public ILog WithoutSource => this.log;

        /// <summary>
        /// Only the two references are stored, so a default instance has a null log and any logging
        /// call on it throws NullReferenceException.
        /// </summary>
        public LogWithSource(in ILog log, in string source)
        {
            this.log = log;
            this.source = source;
        }

        /// <summary>
        /// The message is a composite format string; for example ("{0} of {1}", 3, 5) gives "3 of
        /// 5" under any current culture.
        /// </summary>
        public void FormatAndLog(in LogLevel level, in string message, params object[] args)
        {
            this.log.Log(DateTime.UtcNow, in this.source, level,
                string.Format(CultureInfo.InvariantCulture, message, args));
        }

        public void Log(in LogLevel level, in FormattableString message)
        {
            this.log.Log(DateTime.UtcNow, in this.source, level, FormattableString.Invariant(message));
        }

        public void Debug(in FormattableString message)
        {
            this.Log(LogLevel.Debug, in message);
        }

        public void Inform(in FormattableString message)
        {
            this.Log(LogLevel.Info, in message);
        }

        public void Warn(in FormattableString message)
        {
            this.Log(LogLevel.Warning, message);
        }

        public void Err(in FormattableString message)
        {
            this.Log(LogLevel.Error, in message);
        }

        public void Err(in FormattableString message, Exception exception)
        {
            this.log.Log(in this.source, in exception, FormattableString.Invariant(message));
        }

        /// <summary>
        /// Passes an empty message, so LoggerBase writes the exception's full type name as the
        /// Error line.
        /// </summary>
        public void Err(Exception exception)
        {
            this.log.Log(in this.source, in exception, string.Empty);
        }

        /// <summary>
        /// Lets callers write var (log, source) = value to unpack both parts.
        /// </summary>
        public void Deconstruct(out ILog logger, out string logSource)
        {
            logger = this.log;
            logSource = this.source;
        }
    }
}
