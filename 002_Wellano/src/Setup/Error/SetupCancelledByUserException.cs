using System;

namespace Wellano.Setup.Error
{
    /// <summary>
    /// Exception throw when the user cancels the setup
    /// </summary>
    internal class SetupCancelledByUserException : Exception
    {
        /// <summary>
        /// The message is fixed, so every user cancel reads the same.
        /// </summary>
        public SetupCancelledByUserException() : base("Setup cancelled by user.") { }
    }
}
