/*
 * Sends Enterprise Library log entries to a Windows event log through an EventLogLogger that
 * resolves categories with the supplied lookup. Only the single-object TraceData overload does any
 * work: it applies the listener's filter, takes the entry's first category, formats the entry when
 * a formatter is set, maps the trace event type back to a severity, writes the event and raises
 * the instrumentation event. Every other write and trace overload throws NotSupportedException, so
 * callers must pass whole LogEntry objects.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Enterprise.Common;
using Enterprise.Common.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;

namespace Enterprise.Logging.TraceListeners
{
    /// <summary>
    /// Interacts with the event logging service of Windows.
    /// Is similar to <see cref="FormattedEventLogTraceListener"/> but uses it's own loggers
    /// </summary>
    public class CategoryEnabledEventLogTraceListener : FormattedTraceListenerBase
    {
        /// <summary>
        /// "." denotes the local computer in the EventLog constructor.
        /// </summary>
        private const string LocalMachineName = ".";

        private readonly ILogger _eventLog;

        #region ctor

        public CategoryEnabledEventLogTraceListener(string source, string logName, ILogFormatter formatter, ICategoryCodeLookup lookuper)
            : base(formatter)
        {
            lookuper.CheckNotNull("lookuper");

            // The event log is bound once here to the named log and source on the local machine; a
            // null log name or source fails construction.
            _eventLog = new EventLogLogger(new EventLog(logName.GetNotNull("logName"), LocalMachineName, source.GetNotNull("source")), lookuper);
        }

        #endregion
        #region TraceListener overrides

        public override void Write(string message)
        {
            throw new NotSupportedException();
        }

        public override void WriteLine(string message)
        {
            throw new NotSupportedException();
        }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            // Entries the filter rejects are dropped without writing and without firing the
            // instrumentation event.
            if (!TraceFilterUtilities.ShouldTrace(Filter, eventCache, source, eventType, id, data))
            {
                return;
            }

            // Any payload that is not a LogEntry, null included, throws NotSupportedException.
            var logEntry = (data as LogEntry).GetNotNull<LogEntry, NotSupportedException>(() => new NotSupportedException("Only writing LogEntry instances is supported"));
            // Only the first category is passed to the event logger; an entry with no categories
            // passes an empty string.
            var category = logEntry.Categories.FirstOrDefault() ?? string.Empty;
            // Without a formatter only the raw message text is written, so other entry fields do
            // not reach the event log.
            var message = Formatter == null ? logEntry.Message : Formatter.Format(logEntry);
            
            // The trace event type is turned back into an EventSeverity, and the event id passes
            // through unchanged.
            _eventLog.Write(message, SeverityToTraceEventTypeMapper.Instance.MapBackward(eventType), category, id);
            
            InstrumentationProvider.FireTraceListenerEntryWrittenEvent();
        }
        
        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType severity, int id, params object[] data)
        {
            throw new NotSupportedException();
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id)
        {
            throw new NotSupportedException();
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            throw new NotSupportedException();
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            throw new NotSupportedException();
        }
        
        #endregion
    }
}
