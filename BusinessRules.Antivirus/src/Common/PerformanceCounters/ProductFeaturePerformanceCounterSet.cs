/*
 * Holds a feature's scan counters in memory: four fixed counters made with the set, and one
 * counter per result value, made on first lookup and kept from then on. Lookups go through a
 * concurrent dictionary and counters update with interlocked operations, so several scanning
 * threads can share one set.
 */
using System.Collections.Concurrent;

namespace Common.PerformanceCounters
{
    /// <summary>
    /// The counters of a product feature, kept in memory; a result's counter is made when first
    /// asked for.
    /// </summary>
    public class ProductFeaturePerformanceCounterSet<TResult> : IPerformanceCounterRepository<TResult>
    {
        private readonly ConcurrentDictionary<TResult, IncrementingCounter> _resultCounters = new ConcurrentDictionary<TResult, IncrementingCounter>();
        private readonly IncrementingCounter _totalScanned = new IncrementingCounter();
        private readonly IncrementingCounter _scansPerSecond = new IncrementingCounter();
        private readonly OperationCounter _activeScanningThreads = new OperationCounter();
        private readonly OperationCounter _averageScanningTime = new OperationCounter();

        public IncrementingCounter TotalScanned
        {
            get { return _totalScanned; }
        }

        public IncrementingCounter ScansPerSecond
        {
            get { return _scansPerSecond; }
        }

        public OperationCounter ActiveScanningThreads
        {
            get { return _activeScanningThreads; }
        }

        public OperationCounter AverageScanningTime
        {
            get { return _averageScanningTime; }
        }

        public IncrementingCounter this[TResult result]
        {
            // Under a race GetOrAdd may call the factory more than once, but only one counter is
            // stored and returned for a result, so increments are never split between two
            // counters.
            get { return _resultCounters.GetOrAdd(result, _ => new IncrementingCounter()); }
        }
    }
}
