/*
 * Combines ILogger with IDisposable so the owner of a logger can release it.
 */
using System;

namespace Enterprise.Common.Logging
{
    public interface IDisposableLogger : ILogger, IDisposable
    {
    }
}
