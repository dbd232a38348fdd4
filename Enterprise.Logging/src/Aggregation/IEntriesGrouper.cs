using System;

namespace Enterprise.Logging.Aggregation
{
    /// <summary>
    /// Collects entries and hands them on grouped to the processor it was created with.
    /// </summary>
    public interface IEntriesGrouper<T> : IDisposable
    {
        void Add(T entry);
    }

    public interface IEntriesGrouperFactory<T>
    {
        IEntriesGrouper<T> CreateEntriesGrouper(Action<T> processor);
    }
}
