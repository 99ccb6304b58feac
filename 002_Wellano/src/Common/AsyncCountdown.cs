/*
 * Counts outstanding work across threads and exposes one task that completes the first time
 * Decrement brings the count to zero. Increment and Decrement change the shared count atomically,
 * and WaitForZeroAsync hands out that same task on every call.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace Wellano.Common
{
    [SuppressMessage("ReSharper", "MemberCanBeMadeStatic.Global")]
    internal sealed class AsyncCountdown
    {
        private int count;
        private readonly TaskCompletionSource<bool> taskCompletionSource = new TaskCompletionSource<bool>();

        public AsyncCountdown(in int initialCount)
        {
            // A starting count of zero is allowed, but then the task completes only after an
            // Increment followed by a Decrement.
            if (0 > initialCount)
            {
                throw new ArgumentOutOfRangeException();
            }
            count = initialCount;
        }

        public void Increment()
        {
            Interlocked.Increment(ref count);
        }

        public void Decrement()
        {
            int countValue = Interlocked.Decrement(ref count);
            if (countValue == 0)
            {
                // TrySetResult completes the task only once, so a later rise and fall back to zero
                // leaves the already completed task as it is.
                taskCompletionSource.TrySetResult(true);
            }
            else if(0 > countValue)
            {
                throw new InvalidOperationException();
            }
        }

        public Task WaitForZeroAsync()
        {
            return taskCompletionSource.Task;
        }
    }
}
