/*
 * Base for adapters that run each call on an object borrowed from a pool; ExecuteAction routes
 * through ExecuteFunc so both use one borrowing path.
 */
using System;
using Enterprise.Common;
using Enterprise.Common.Patterns.ObjectsPooling;

namespace BusinessRules.Scanning
{
    public class ObjectsPoolAdapterBase<T>
    {
        private readonly IObjectsPool<T> _objectsPool;

        public ObjectsPoolAdapterBase(IObjectsPool<T> objectsPool)
        {
            AdvancedGuard.CheckValuesNotNull(new {objectsPool});

            _objectsPool = objectsPool;
        }

        #region Protected methods

        protected void ExecuteAction(Action<T> action)
        {
            ExecuteFunc(adaptee =>
                {
                    action(adaptee);
                    // The zero is a placeholder result so that an action can reuse ExecuteFunc.
                    return 0;
                });
        }

        protected TResult ExecuteFunc<TResult>(Func<T, TResult> func)
        {
            // The wait passed to GetObject is Int32.MaxValue ticks, about 214.7 seconds. The using
            // block disposes the holder after func returns or throws.
            using (PooledObjectHolder<T> holder = _objectsPool.GetObject(TimeSpan.FromTicks(Int32.MaxValue)))
                return func(holder.Value);
        }

        #endregion
    }
}
