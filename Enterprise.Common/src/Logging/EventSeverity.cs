namespace Enterprise.Common.Logging
{
    /// <summary>
    /// The severity of a logged event, from the most to the least severe.
    /// </summary>
    public enum EventSeverity
    {
        Critical,
        Error,
        Warning,
        Medium,
        Notification,
        Informational,
        Verbose
    }
}
