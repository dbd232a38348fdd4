/*
 * Tracks concurrent operations with interlocked counters. Start raises the active count and
 * returns a handle holding a running stopwatch. Disposing the handle adds its elapsed ticks to a
 * total, raises the finished count and lowers the active count.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace Common.PerformanceCounters
{
    /// <summary>
    /// Counts the operations running now and times the finished ones.
    /// </summary>
    public sealed class OperationCounter
    {
        private long _active;
        private long _finished;
        private long _totalTicks;

        public long ActiveCount
        {
            get { return Interlocked.Read(ref _active); }
        }

        public TimeSpan AverageTime
        {
            get
            {
                long finished = Interlocked.Read(ref _finished);
                // With no finished operations it returns zero rather than dividing by zero; e.g. 3
                // finished with 900 total ticks gives 300 ticks.
                return finished == 0 ? TimeSpan.Zero : TimeSpan.FromTicks(Interlocked.Read(ref _totalTicks) / finished);
            }
        }

        /// <summary>
        /// Starts an operation; disposing the result ends it.
        /// </summary>
        public IDisposable Start()
        {
            Interlocked.Increment(ref _active);
            return new Operation(this, Stopwatch.StartNew());
        }

        private sealed class Operation : IDisposable
        {
            private readonly OperationCounter _counter;
            private readonly Stopwatch _stopwatch;
            private int _ended;

            public Operation(OperationCounter counter, Stopwatch stopwatch)
            {
                _counter = counter;
                _stopwatch = stopwatch;
            }

            public void Dispose()
            {
                // A second Dispose of the same handle stops here, so one operation is counted only
                // once.
                if (Interlocked.Exchange(ref _ended, 1) == 1)
                {
                    return;
                }
                Interlocked.Add(ref _counter._totalTicks, _stopwatch.Elapsed.Ticks);
                Interlocked.Increment(ref _counter._finished);
                Interlocked.Decrement(ref _counter._active);
            }
        }
    }
}
