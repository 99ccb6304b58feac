/*
 * Holds a TLS connection state and an error message, and turns a validation failure into an
 * AuthenticationException carrying the given inner exception, but only while the connection is
 * still marked not connected.
 */
using System;
using System.Security.Authentication;

namespace Wellano.Common.Security
{
    internal class TlsState
    {
        public string ErrorMessage { get; protected internal set; }

        public TlsConnectionState ConnectionState { get; internal set; } =
            TlsConnectionState.NotConnected;

        public TlsState() => ErrorMessage = string.Empty;

        public void ThrowOnValidationFailureWithInner(Exception inner)
        {
            if (ConnectionState == TlsConnectionState.NotConnected)
            {
                throw new AuthenticationException(ErrorMessage, inner);
            }
        }
    }
}
