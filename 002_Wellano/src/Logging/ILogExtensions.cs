using System;

using Wellano.Logging;

namespace Wellano.Logging
{
    internal static class ILogExtensions
    {
        /// <summary>
        /// This method starts the with UTC now.
        /// </summary>
        public static void StartNow(this ILog log)
        {
            var now = DateTime.UtcNow;
            log.Start(in now);
        }

        /// <summary>
        /// Pairs the log with a source name through LogWithSource.
        /// </summary>
        public static LogWithSource WithSource(this ILog log, in string source)
            => new LogWithSource(log, source);
    }
}
