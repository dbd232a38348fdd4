using System;
using System.Diagnostics;

namespace Enterprise.Common.Threading
{
    /// <summary>
    /// For jobs nobody waits for: the exception is traced, and only a critical one is rethrown.
    /// </summary>
    public sealed class BackgroundTaskJobExceptionHandlingStrategy : IJobExceptionHandlingStrategy
    {
        public void NotifyOnException(Exception exception)
        {
            Trace.TraceError("Background job failed: {0}", exception);
        }

        public bool ShouldRethrow(Exception exception)
        {
            return ExceptionHandling.IsCritical(exception);
        }
    }
}
