namespace Enterprise.Common.Logging
{
    /// <summary>
    /// Writes a message with its severity, category and event id.
    /// </summary>
    public interface ILogger
    {
        void Write(string message, EventSeverity eventSeverity, string category, int eventId);
    }
}
