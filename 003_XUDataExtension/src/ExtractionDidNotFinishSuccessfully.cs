/*
 * Exception for an extraction whose status is anything other than FinishedNoErrors; the message
 * names the status URL and the status found.
 */
using System;

namespace XUDataExtension
{
    public class ExtractionDidNotFinishSuccessfully : Exception
    {
        public ExtractionDidNotFinishSuccessfully(string statusUrl, string status) : base(message: "Checking " + statusUrl + " yielded '" + status + "' instead of 'FinishedNoErrors'.")
        {
        }
    }
}
