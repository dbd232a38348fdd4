/*
 * Wraps a List<T> behind one private lock so that adds, removes and snapshots from several threads
 * do not interleave.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Enterprise.Common.Threading.SynchronizedCollections
{
    /// <summary>
    /// A list whose every operation takes one lock; readers get a copy.
    /// </summary>
    [Concurrent]
    public sealed class SynchronizedCollection<T>
    {
        private readonly object _lock = new object();
        private readonly List<T> _items = new List<T>();

        public void Add(T item)
        {
            lock (_lock)
                _items.Add(item);
        }

        public void AddRange(IEnumerable<T> items)
        {
            items.CheckNotNull("items");
            // The items are enumerated inside the lock, so a lazy sequence runs its code while
            // other callers wait.
            lock (_lock)
                _items.AddRange(items);
        }

        public bool Remove(T item)
        {
            lock (_lock)
                return _items.Remove(item);
        }

        public ReadOnlyCollection<T> ToReadOnlyCollection()
        {
            // ToArray copies the items, so the returned collection does not change with later adds
            // or removes.
            lock (_lock)
                return new ReadOnlyCollection<T>(_items.ToArray());
        }
    }
}
