/*
 * Adapts an Enterprise Library LogWriter to IDisposableLogger. Both Write overloads end in the
 * injected writer. The four-argument overload first builds a LogEntry through the public static
 * factory.
 */
using Enterprise.Common;
using Enterprise.Common.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace Enterprise.Logging
{
    public sealed class Logger : IDisposableLogger
    {
        private const int DefaultPriority = 1;

        private readonly LogWriter _writer;

        public Logger(LogWriter writer)
        {
            this._writer = writer.GetNotNull("writer");
        }

        public void Write(LogEntry logEntry)
        {
            this._writer.Write(logEntry.GetNotNull("logEntry"));
        }

        public void Write(string message, EventSeverity eventSeverity, string category, int eventId)
        {
            this.Write(CreateLogEntryFromMessageAndSeverityAndCategoryAndEventId(message, eventSeverity, category, eventId));
        }

        /// <summary>
        /// Builds the entry with a fixed priority of 1 and the severity mapped from EventSeverity
        /// to a TraceEventType. The title is empty and no extended properties are set.
        /// </summary>
        public static LogEntry CreateLogEntryFromMessageAndSeverityAndCategoryAndEventId(string message, EventSeverity eventSeverity, string category, int eventId)
        {
            return new LogEntry(
                message,
                category,
                DefaultPriority,
                eventId,
                SeverityToTraceEventTypeMapper.Instance.Map(eventSeverity),
                string.Empty,
                null);
        }

        /// <summary>
        /// Leaves the injected LogWriter untouched; the writer is never disposed by this class.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
