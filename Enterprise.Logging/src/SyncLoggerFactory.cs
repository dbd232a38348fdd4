/*
 * Supplies loggers by wrapping the given LogWriter in a new Logger on every call, with no caching.
 */
using Enterprise.Common.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace Enterprise.Logging
{
    public class SyncLoggerFactory : ILoggerFactory
    {
        public IDisposableLogger CreateLogger(LogWriter writer)
        {
            return new Logger(writer);
        }
    }
}
