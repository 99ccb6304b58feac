using System;

namespace Wellano.Setup.Error
{
    /// <summary>
    /// An exception that is thrown when the .NET version is incorrect.
    /// </summary>
    internal class NetVersionException : Exception
    {
        #region Constructors

        /// <summary>
        /// This form leaves the base exception's default message in place.
        /// </summary>
        public NetVersionException() { }

        public NetVersionException(string message) : base(message) { }

        public NetVersionException(string message, Exception inner) : base(message, inner) { }
        #endregion
    }
}
