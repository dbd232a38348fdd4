/*
 * Semaphore with an Int64 MaxSize whose Acquire takes a size and timeout and returns an
 * IDisposable.
 */
using System;

namespace Enterprise.Common.Threading
{
    [Concurrent]
    public interface IAdvancedSemaphore
    {
        Int64 MaxSize { get; }

        IDisposable Acquire(Int64 size, TimeSpan timeout);
    }
}
