/*
 * Adapts ILogWriter onto ILogger. Every write is sent as a separate log entry carrying the
 * severity, category and event ID fixed at construction.
 */
using Enterprise.Common;
using Enterprise.Common.Logging;
using Enterprise.Notifications.Notifiers;

namespace BusinessRules.Antivirus.Notification
{
    public class EventLogWriter : ILogWriter
    {
        private readonly ILogger _logger;
        private readonly EventSeverity _eventSeverity;
        private readonly int _eventId;
        private readonly string _category;
        
        /// <summary>
        /// Only the logger is null-checked; the category is passed through as given.
        /// </summary>
        public EventLogWriter(ILogger logger, EventSeverity eventSeverity, int eventId, string category)
        {
            _logger = Guard.GetNotNull(logger, "logger");
            _eventSeverity = eventSeverity;
            _eventId = eventId;
            _category = category;
        }

        #region Implementation of ILogWriter

        public void Write(string message)
        {
            _logger.Write(message, _eventSeverity, _category, _eventId);
        }

        public void WriteLine(string message)
        {
            // Appends a space and a line feed, so "Scan done" is logged as "Scan done \n", still
            // as a single entry.
            _logger.Write(string.Format("{0} \n", message), _eventSeverity, _category, _eventId);
        }

        #endregion
    }
}
