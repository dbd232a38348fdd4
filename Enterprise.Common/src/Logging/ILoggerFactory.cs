/*
 * Builds a disposable logger over an Enterprise Library LogWriter; the caller disposes it.
 */
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace Enterprise.Common.Logging
{
    public interface ILoggerFactory
    {
        IDisposableLogger CreateLogger(LogWriter writer);
    }
}
