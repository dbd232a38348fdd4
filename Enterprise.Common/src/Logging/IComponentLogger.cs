using System;

namespace Enterprise.Common.Logging
{
    /// <summary>
    /// Writes the entries of one component.
    /// </summary>
    public interface IComponentLogger
    {
        void Write(EventSeverity severity, string message);

        void WriteInformation(string message);

        void WriteError(Exception exception);
    }

    /// <summary>
    /// Writes the events of one component, each at the severity its <see cref="EventSeverityAttribute"/> gives.
    /// </summary>
    public interface IComponentLogger<in TEventType> : IComponentLogger
    {
        void Write(TEventType eventType);

        void Write(string message, TEventType eventType);
    }
}
