using System;

namespace Wellano.Setup.Error
{
    /// <summary>
    /// An exception that is thrown when the installation fails.
    /// </summary>
    internal class InstallationException : Exception
    {
        /// <summary>
        /// This constructor is used when there is no underlying error to wrap.
        /// </summary>
        public InstallationException(string message)
            : base(message)
        {
        }

        public InstallationException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
