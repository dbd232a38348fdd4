/*
 * Disposable session exposing a read-only Resource of covariant type T.
 */
using System;

namespace Enterprise.Common.Threading
{
    public interface IResourceSession<out T> : IDisposable
    {
        T Resource { get; }
    }
}
