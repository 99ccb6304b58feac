namespace Wellano.Common
{
    using System;
    using System.IO;

    /// <summary>
    /// Copies a reader to the standard error stream in chunks of up to 65536 chars until the reader
    /// reports end of input with 0.
    /// </summary>
    static class ConsoleHelper
    {
        public static void RedirectToError(TextReader output)
        {
            var line = new char[65536];
            int lineBytes;
            while ((lineBytes = output.Read(line, 0, line.Length)) != 0)
            {
                Console.Error.Write(line, 0, lineBytes);
            }
        }
    }
}
