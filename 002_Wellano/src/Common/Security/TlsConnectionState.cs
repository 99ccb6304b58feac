namespace Wellano.Common.Security
{
    /// <summary>
    /// Connection state of a secure-connection attempt held by TlsState.
    /// </summary>
    internal enum TlsConnectionState
    {
        NotConnected = 0
    }
}
