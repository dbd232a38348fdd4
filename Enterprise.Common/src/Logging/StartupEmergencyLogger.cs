using System;
using System.Diagnostics;

namespace Enterprise.Common.Logging
{
    /// <summary>
    /// Writes straight to an event log, for the time before the configured logging is up; each
    /// message is prefixed with the component's category.
    /// </summary>
    public sealed class StartupEmergencyLogger : IComponentLogger, IDisposable
    {
        private readonly string _category;
        private readonly EventLog _eventLog;

        public StartupEmergencyLogger(string category, string logName, string source)
        {
            AdvancedGuard.CheckValuesNotNull(new { category, logName, source });

            _category = category;
            _eventLog = new EventLog(logName, ".", source);
        }

        public void Write(EventSeverity severity, string message)
        {
            _eventLog.WriteEntry(_category + ": " + message, EventLogLogger.ToEntryType(severity));
        }

        public void WriteInformation(string message)
        {
            Write(EventSeverity.Informational, message);
        }

        public void WriteError(Exception exception)
        {
            exception.CheckNotNull("exception");
            Write(EventSeverity.Error, exception.ToString());
        }

        public void Dispose()
        {
            _eventLog.Dispose();
        }
    }
}
