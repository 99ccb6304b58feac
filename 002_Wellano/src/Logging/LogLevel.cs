namespace Wellano.Logging
{
    /// <summary>
    /// Severity of a log entry; each value is the letter LogEntry writes and parses.
    /// </summary>
    public enum LogLevel
    {
        Debug = 'D',
        Error = 'E',
        Info = 'I',
        Warning = 'W'
    }
}
