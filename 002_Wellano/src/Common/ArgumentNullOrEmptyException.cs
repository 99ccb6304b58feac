/*
 * Exception for a string argument that is null or empty, carrying the parameter's name.
 */
using System;

namespace Wellano.Common
{
    public sealed class ArgumentNullOrEmptyException : ArgumentException
    {
        public ArgumentNullOrEmptyException(string parameterName)
            : base("argument cannot be null or empty", parameterName)
        { }
    }
}
