/*
 * Defines an exception type that adds no members of its own and only forwards an optional message
 * and inner exception to Exception.
 */
using System;

namespace Wellano.Json
{
    public class JsonException : Exception
    {
        public JsonException()
        {
        }

        public JsonException(string message)
            : base(message)
        { }

        public JsonException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
