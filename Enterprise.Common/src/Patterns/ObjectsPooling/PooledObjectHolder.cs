using System;

namespace Enterprise.Common.Patterns.ObjectsPooling
{
    /// <summary>
    /// Holds an object taken from a pool; disposing the holder gives the object back.
    /// </summary>
    public sealed class PooledObjectHolder<T> : IDisposable
    {
        private readonly Action<T> _release;
        private bool _released;

        public PooledObjectHolder(T value, Action<T> release)
        {
            Guard.CheckNotNull(release, "release");
            Value = value;
            _release = release;
        }

        public T Value { get; private set; }

        public void Dispose()
        {
            if (_released)
            {
                return;
            }
            _released = true;
            _release(Value);
        }
    }
}
