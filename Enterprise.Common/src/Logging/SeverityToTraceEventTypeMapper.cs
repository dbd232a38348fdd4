/*
 * Converts between the seven EventSeverity values and TraceEventType through one shared stateless
 * instance. Map is many-to-one, so a round trip loses detail: Medium comes back as Warning and
 * Notification as Informational, while the other five survive unchanged.
 */
using System.Diagnostics;

namespace Enterprise.Common.Logging
{
    /// <summary>
    /// Maps severities to trace event types; Medium goes to Warning and Notification to Information,
    /// so mapping back gives the nearest severity.
    /// </summary>
    public sealed class SeverityToTraceEventTypeMapper
    {
        /// <summary>
        /// Stateless, so one shared instance serves all callers; the private constructor stops
        /// others from being made.
        /// </summary>
        public static readonly SeverityToTraceEventTypeMapper Instance = new SeverityToTraceEventTypeMapper();

        private SeverityToTraceEventTypeMapper()
        {
        }

        public TraceEventType Map(EventSeverity severity)
        {
            switch (severity)
            {
                case EventSeverity.Critical:
                    return TraceEventType.Critical;
                case EventSeverity.Error:
                    return TraceEventType.Error;
                case EventSeverity.Warning:
                case EventSeverity.Medium:
                    return TraceEventType.Warning;
                case EventSeverity.Notification:
                case EventSeverity.Informational:
                    return TraceEventType.Information;
                // Verbose, and any value outside the enum, ends here.
                default:
                    return TraceEventType.Verbose;
            }
        }

        public EventSeverity MapBackward(TraceEventType eventType)
        {
            switch (eventType)
            {
                case TraceEventType.Critical:
                    return EventSeverity.Critical;
                case TraceEventType.Error:
                    return EventSeverity.Error;
                case TraceEventType.Warning:
                    return EventSeverity.Warning;
                case TraceEventType.Information:
                    return EventSeverity.Informational;
                // TraceEventType also has Start, Stop, Suspend, Resume and Transfer; these and
                // Verbose all come back as Verbose.
                default:
                    return EventSeverity.Verbose;
            }
        }
    }
}
