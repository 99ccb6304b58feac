/*
 * Produces the first client token of a Negotiate exchange through SSPI in secur32. Outbound
 * credentials are acquired on the first call and kept in credentials for later calls. Each call
 * then starts a context from no input token, copies the token SSPI allocated into a managed array
 * and frees SSPI's copy. The output buffer descriptor points to a SecBuffer placed in unmanaged
 * memory. Dispose releases the context and credentials according to the flags that record which
 * handles are valid.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Wellano.Net.Spnego
{
    /// <summary>
    /// Client side of the Negotiate (SPNEGO) scheme on Windows SSPI (secur32). The credentials are
    /// those of the calling thread's identity, an impersonated one included, at the time of
    /// AuthenticateAsClient.
    /// </summary>
    public sealed class NegotiateAuthenticator : IDisposable
    {
        /// <summary>
        /// These are the SSPI constants used here, such as the outbound credential use, native data
        /// representation, the allocate-memory and connection request flags, the token buffer type
        /// and the continue-needed status.
        /// </summary>
        private const int SecpkgCredOutbound = 2;
        private const int SecurityNativeDrep = 0x10;
        private const int IscReqAllocateMemory = 0x100;
        private const int IscReqConnection = 0x800;
        private const int SecbufferToken = 2;
        private const int SecbufferVersion = 0;
        private const int SecEOk = 0;
        private const int SecIContinueNeeded = 0x90312;

        private SecHandle credentials;
        private SecHandle context;
        /// <summary>
        /// Handle contents are opaque, so these flags alone record whether credentials and context
        /// need releasing.
        /// </summary>
        private bool hasCredentials;
        private bool hasContext;

        /// <summary>
        /// Returns the first Negotiate token for the service principal, e.g. "HTTP/host.example",
        /// to be sent Base64-encoded in an Authorization header.
        /// </summary>
        /// <exception cref="Win32Exception">SSPI refused the credentials or the context.</exception>
        public byte[] AuthenticateAsClient(string targetName)
        {
            if (!hasCredentials)
            {
                // A null principal and null auth data select the credentials of the current
                // security context.
                var status = AcquireCredentialsHandle(null, "Negotiate", SecpkgCredOutbound, IntPtr.Zero, IntPtr.Zero,
                    IntPtr.Zero, IntPtr.Zero, ref credentials, out _);
                if (status != SecEOk)
                    throw new Win32Exception(status);
                hasCredentials = true;
            }

            // With a size of 0 and the allocate-memory flag, SSPI allocates the token itself and
            // writes its size and address into this buffer.
            var buffer = new SecBuffer { Size = 0, Type = SecbufferToken, Buffer = IntPtr.Zero };
            // The descriptor holds a pointer to the buffer, so the struct is copied to unmanaged
            // memory before the call and read back after it.
            var bufferPointer = Marshal.AllocHGlobal(Marshal.SizeOf<SecBuffer>());
            try
            {
                Marshal.StructureToPtr(buffer, bufferPointer, false);
                var output = new SecBufferDesc { Version = SecbufferVersion, Count = 1, Buffers = bufferPointer };
                // A null context and null input make this the first leg. The new context handle is
                // written to context.
                var status = InitializeSecurityContext(ref credentials, IntPtr.Zero, targetName,
                    IscReqAllocateMemory | IscReqConnection, 0, SecurityNativeDrep, IntPtr.Zero, 0, ref context,
                    ref output, out _, out _);
                // Continue-needed is expected for Negotiate, since the server's reply would be
                // needed to go on. The token is returned in both cases.
                if (status != SecEOk && status != SecIContinueNeeded)
                    throw new Win32Exception(status);
                hasContext = true;

                buffer = Marshal.PtrToStructure<SecBuffer>(bufferPointer);
                var token = new byte[buffer.Size];
                if (buffer.Buffer != IntPtr.Zero)
                {
                    Marshal.Copy(buffer.Buffer, token, 0, buffer.Size);
                    FreeContextBuffer(buffer.Buffer);
                }

                return token;
            }
            finally
            {
                // Frees only the SecBuffer struct copy; the token memory was released by
                // FreeContextBuffer.
                Marshal.FreeHGlobal(bufferPointer);
            }
        }

        /// <summary>
        /// Releases the context before the credentials it was built on. Clearing the flags makes a
        /// second Dispose do nothing.
        /// </summary>
        public void Dispose()
        {
            if (hasContext)
                DeleteSecurityContext(ref context);
            if (hasCredentials)
                FreeCredentialsHandle(ref credentials);
            hasContext = hasCredentials = false;
        }

        /// <summary>
        /// These layouts must match the native SecHandle, SecBuffer and SecBufferDesc, with
        /// pointer-sized fields where the native ones are pointers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SecHandle
        {
            public IntPtr Lower;
            public IntPtr Upper;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct SecBuffer
        {
            public int Size;
            public int Type;
            public IntPtr Buffer;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct SecBufferDesc
        {
            public int Version;
            public int Count;
            public IntPtr Buffers;
        }

        [DllImport("secur32.dll", CharSet = CharSet.Unicode, EntryPoint = "AcquireCredentialsHandleW")]
        private static extern int AcquireCredentialsHandle(string principal, string package, int credentialUse,
            IntPtr logonId, IntPtr authData, IntPtr getKeyFunction, IntPtr getKeyArgument, ref SecHandle credential,
            out long expiry);

        [DllImport("secur32.dll", CharSet = CharSet.Unicode, EntryPoint = "InitializeSecurityContextW")]
        private static extern int InitializeSecurityContext(ref SecHandle credential, IntPtr context, string targetName,
            int contextRequirements, int reserved1, int targetDataRepresentation, IntPtr input, int reserved2,
            ref SecHandle newContext, ref SecBufferDesc output, out int contextAttributes, out long expiry);

        [DllImport("secur32.dll")]
        private static extern int FreeContextBuffer(IntPtr buffer);

        [DllImport("secur32.dll")]
        private static extern int DeleteSecurityContext(ref SecHandle context);

        [DllImport("secur32.dll")]
        private static extern int FreeCredentialsHandle(ref SecHandle credential);
    }
}
