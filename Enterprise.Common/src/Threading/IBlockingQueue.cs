/*
 * Queue with Enqueue, Dequeue and a TryDequeue that reports success through a Boolean, plus
 * Terminate, Stop, an Int32 Count and an ItemPurged event carrying the item.
 */
using System;

namespace Enterprise.Common.Threading
{
    [Concurrent]
    public interface IBlockingQueue<T>
    {
        void Enqueue(T item);

        T Dequeue();

        Boolean TryDequeue(out T item);

        void Terminate();

        void Stop();

        Int32 Count { get; }
        
        event Action<T> ItemPurged;
    }
}
