using System.Threading;

namespace Common.PerformanceCounters
{
    /// <summary>
    /// Counts events; a rate per second is read by sampling the value.
    /// </summary>
    public sealed class IncrementingCounter
    {
        private long _value;

        public long Value
        {
            get { return Interlocked.Read(ref _value); }
        }

        public void Increment()
        {
            Interlocked.Increment(ref _value);
        }
    }
}
