/*
 * Trace listener that hands each filtered LogEntry to an entries grouper instead of writing it.
 * Entries the grouper passes back are forwarded to the wrapped listener. The grouper is created in
 * the constructor with ProcessLogTask as its callback, so forwarding happens whenever the grouper
 * invokes it. Only TraceData with LogEntry data is accepted, and plain text writes throw.
 */
using System;
using Enterprise.Common;
using Enterprise.Logging.Aggregation;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace Enterprise.Logging.TraceListeners
{
    public class TraceListenerAggregatingDecorator : System.Diagnostics.TraceListener
    {
        private readonly System.Diagnostics.TraceListener _decoratedListener;
        private readonly IEntriesGrouper<LogEntry> _entriesGrouper;

        public TraceListenerAggregatingDecorator(System.Diagnostics.TraceListener decoratedListener, IEntriesGrouperFactory<LogEntry> entriesGrouperFactory)
        {
            AdvancedGuard.CheckValuesNotNull(new { decoratedListener, entriesGrouperFactory });

            this._decoratedListener = decoratedListener;
            // A factory that returns null is reported as a ContractViolationException at
            // construction, rather than failing on the first entry.
            this._entriesGrouper = entriesGrouperFactory.CreateEntriesGrouper(this.ProcessLogTask).GetNotNull(() =>
                new ContractViolationException("entriesGrouperFactory.CreateEntriesGrouper() returned null")
                );
        }

        public override void Write(string message)
        {
            throw new NotSupportedException();
        }

        public override void WriteLine(string message)
        {
            throw new NotSupportedException();
        }

        public override void TraceData(System.Diagnostics.TraceEventCache eventCache, string source, System.Diagnostics.TraceEventType eventType, int id, object data)
        {
            if (!TraceFilterUtilities.ShouldTrace(this.Filter, eventCache, source, eventType, id, data))
            {
                return;
            }

            // Data of any other type, or null, throws NotSupportedException once the filter has
            // accepted the event.
            var logEntry = (data as LogEntry).GetNotNull(() => new NotSupportedException("Only writing LogEntry instances is supported"));

            this._entriesGrouper.Add(logEntry);
        }

        protected override void Dispose(bool disposing)
        {
            // Managed parts are released only on explicit disposal, with the wrapped listener
            // disposed before the grouper.
            base.Dispose(disposing);

            if (!disposing)
            {
                return;
            }

            this._decoratedListener.Dispose();
            this._entriesGrouper.Dispose();
        }

        private void ProcessLogTask(LogEntry logEntry)
        {
            AdvancedGuard.CheckValuesNotNull(new { logEntry });

            // Cache and source are passed as null, so the wrapped listener's filter sees only the
            // severity, the event id and the entry.
            this._decoratedListener.TraceData(null, null, logEntry.Severity, logEntry.EventId, logEntry);
        }
    }
}
