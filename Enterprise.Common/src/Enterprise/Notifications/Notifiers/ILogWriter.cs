namespace Enterprise.Notifications.Notifiers
{
    /// <summary>
    /// Where a notifier writes its text.
    /// </summary>
    public interface ILogWriter
    {
        void Write(string message);

        void WriteLine(string message);
    }
}
