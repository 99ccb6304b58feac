/*
 * Wraps a native handle in a WaitHandle. The SafeWaitHandle owns the handle, so disposing this
 * object closes it.
 */
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace Wellano.Win32
{
    internal sealed class ProcessWaitHandle : WaitHandle
    {
        public ProcessWaitHandle(System.IntPtr nativeHandle)
        {
            SafeWaitHandle = new SafeWaitHandle(nativeHandle, true);
        }
    }
}
