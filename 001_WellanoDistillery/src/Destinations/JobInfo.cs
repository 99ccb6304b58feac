/*
 * Groups what one job run needs into an immutable value: the source, the extraction description,
 * the output stream and the caller's identity. Each argument is stored as given.
 */
using System.IO;
using System.Security.Principal;

namespace Wellano.Distillery.Destinations
{
    public readonly struct JobInfo
    {
        public SourceInfo SourceInfo { get; }
        public ExtractionInfo ExtractionInfo { get; }
        public Stream OutputStream { get; }
        public IIdentity Identity { get; }

        public JobInfo(SourceInfo sourceInfo, ExtractionInfo extractionInfo, Stream outputStream, IIdentity identity)
        {
            SourceInfo = sourceInfo;
            ExtractionInfo = extractionInfo;
            OutputStream = outputStream;
            Identity = identity;
        }
    }
}
