using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Enterprise.Common.Patterns.ObjectsPooling
{
    /// <summary>
    /// A pool over a fixed set of objects: each is lent to one caller at a time, and a caller waits up to the
    /// time-out for one to be given back.
    /// </summary>
    public sealed class ObjectsPool<TPooledObject> : IObjectsPool<TPooledObject>
    {
        private readonly BlockingCollection<TPooledObject> _freeObjects = new BlockingCollection<TPooledObject>();

        public ObjectsPool(IEnumerable<TPooledObject> pooledObjects)
        {
            Guard.CheckNotNull(pooledObjects, "pooledObjects");

            foreach (var pooledObject in pooledObjects)
            {
                _freeObjects.Add(pooledObject);
            }
            Guard.CheckTrue(_freeObjects.Count > 0, "The pool needs at least one object");
        }

        public PooledObjectHolder<TPooledObject> GetObject(TimeSpan timeOut)
        {
            TPooledObject pooledObject;
            if (!_freeObjects.TryTake(out pooledObject, timeOut))
            {
                throw new TimeoutException("No pooled " + typeof(TPooledObject).Name + " was free within " + timeOut);
            }
            return new PooledObjectHolder<TPooledObject>(pooledObject, _freeObjects.Add);
        }
    }
}
