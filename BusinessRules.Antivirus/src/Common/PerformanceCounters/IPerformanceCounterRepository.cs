namespace Common.PerformanceCounters
{
    /// <summary>
    /// The performance counters of a product feature that scans objects and gives each a result.
    /// </summary>
    public interface IPerformanceCounterRepository<TResult>
    {
        IncrementingCounter TotalScanned { get; }

        IncrementingCounter ScansPerSecond { get; }

        OperationCounter ActiveScanningThreads { get; }

        OperationCounter AverageScanningTime { get; }

        /// <summary>
        /// The counter of the scans that gave this result.
        /// </summary>
        IncrementingCounter this[TResult result] { get; }
    }
}
