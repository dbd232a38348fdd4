using System;

namespace Enterprise.Common.Logging
{
    /// <summary>
    /// Writes a component's entries under its category through a logger over a LogWriter. An event
    /// is written with its number as the event id, at the severity its <see cref="EventSeverityAttribute"/>
    /// gives (Informational without one); plain writes have event id 0.
    /// </summary>
    public class ComponentLogger<TEventType> : IComponentLogger<TEventType> where TEventType : struct
    {
        private readonly ILogger _logger;
        private readonly string _category;

        public ComponentLogger(ILogger logger, string category)
        {
            AdvancedGuard.CheckValuesNotNull(new { logger, category });

            _logger = logger;
            _category = category;
        }

        public void Write(EventSeverity severity, string message)
        {
            _logger.Write(message, severity, _category, 0);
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

        public void Write(TEventType eventType)
        {
            Write(eventType.ToString(), eventType);
        }

        public void Write(string message, TEventType eventType)
        {
            var field = typeof(TEventType).GetField(eventType.ToString());
            var attribute = field == null ? null : (EventSeverityAttribute)Attribute.GetCustomAttribute(field, typeof(EventSeverityAttribute));
            _logger.Write(message, attribute == null ? EventSeverity.Informational : attribute.Severity, _category, Convert.ToInt32(eventType));
        }
    }
}
