using System;

namespace Wellano.Setup.Error
{
    /// <summary>
    /// Error that allows forcing setup to immediately cancel
    /// </summary>
    internal class ForceSetupToCancelException : Exception
    {
        /// <summary>
        /// The default message is used when the cancel needs no further explanation.
        /// </summary>
        public ForceSetupToCancelException() : base("Setup was forced to cancel.") { }

        public ForceSetupToCancelException(string message) : base(message) { }
    }
}
