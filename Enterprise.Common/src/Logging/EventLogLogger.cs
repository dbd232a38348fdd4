/*
 * Adapts ILogger onto a System.Diagnostics.EventLog. Each Write turns the severity into an entry
 * type through ToEntryType and the category name into a number through the injected lookup, then
 * writes one entry with the caller's event id.
 */
using System.Diagnostics;

namespace Enterprise.Common.Logging
{
    /// <summary>
    /// Writes to a Windows event log: the severity picks the entry type and the category its number.
    /// </summary>
    public sealed class EventLogLogger : ILogger
    {
        private readonly EventLog _eventLog;
        private readonly ICategoryCodeLookup _categoryCodeLookup;

        public EventLogLogger(EventLog eventLog, ICategoryCodeLookup categoryCodeLookup)
        {
            AdvancedGuard.CheckValuesNotNull(new { eventLog, categoryCodeLookup });

            _eventLog = eventLog;
            _categoryCodeLookup = categoryCodeLookup;
        }

        public void Write(string message, EventSeverity eventSeverity, string category, int eventId)
        {
            _eventLog.WriteEntry(message, ToEntryType(eventSeverity), eventId, _categoryCodeLookup.GetCategoryCode(category));
        }

        /// <summary>
        /// Internal so StartupEmergencyLogger shares the same mapping. Seven severities collapse to
        /// three entry types: Critical and Error to Error, Warning and Medium to Warning,
        /// everything else, including values outside the enum, to Information.
        /// </summary>
        internal static EventLogEntryType ToEntryType(EventSeverity severity)
        {
            switch (severity)
            {
                case EventSeverity.Critical:
                case EventSeverity.Error:
                    return EventLogEntryType.Error;
                case EventSeverity.Warning:
                case EventSeverity.Medium:
                    return EventLogEntryType.Warning;
                default:
                    return EventLogEntryType.Information;
            }
        }
    }
}
