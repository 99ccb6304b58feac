/*
 * Opens a reader for a URI and exposes the headers of the last response.
 */
using System.Collections.Generic;
using System.IO;

namespace XUDataExtension
{
    public interface IHttpStreamReaderProvider
    {
        StreamReader GetStreamReader(string uri);
        Dictionary<string, string> LastRequestResponseHeaders { get; }
    }
}
