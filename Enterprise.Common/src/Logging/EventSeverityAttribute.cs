using System;

namespace Enterprise.Common.Logging
{
    /// <summary>
    /// Gives the severity at which an event type (an enum field) is logged.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EventSeverityAttribute : Attribute
    {
        public EventSeverityAttribute(EventSeverity severity)
        {
            Severity = severity;
        }

        public EventSeverity Severity { get; private set; }
    }
}
