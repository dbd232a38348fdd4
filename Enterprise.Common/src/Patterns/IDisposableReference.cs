/*
 * Exposes a disposable class reference through a wrapper that is itself disposable.
 */
using System;

namespace Enterprise.Common.Patterns
{
    public interface IDisposableReference<out T> : IDisposable where T : class, IDisposable
    {
        T Reference { get; }
    }
}
