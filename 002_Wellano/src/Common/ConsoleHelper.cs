/*
 * Copies all text from the given reader to standard error in chunks of up to 65536 chars, until
 * Read returns 0.
 */
namespace Wellano.Common
{
    using System;
    using System.IO;

    static class ConsoleHelper
    {
        public static void RedirectToError(TextReader output)
        {
            var buffer = new char[65536];
            int charsRead;
            while ((charsRead = output.Read(buffer, 0, buffer.Length)) != 0)
            {
                Console.Error.Write(buffer, 0, charsRead);
            }
        }
    }
}
