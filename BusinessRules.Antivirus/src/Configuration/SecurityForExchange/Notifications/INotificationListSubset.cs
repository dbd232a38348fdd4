using Enterprise.Configuration.Subsets.Notifications;

namespace Configuration.SecurityForExchange.Notifications
{
    /// <summary>
    /// The notification settings for each kind of object the anti-virus finds.
    /// </summary>
    public interface INotificationListSubset
    {
        /// <summary>
        /// For infected and suspected objects.
        /// </summary>
        IEmailProtectionNotificationSubset InfectedObjectNotificationSubset { get; }

        IEmailProtectionNotificationSubset CorruptedObjectNotificationSubset { get; }

        IEmailProtectionNotificationSubset ProtectedObjectNotificationSubset { get; }
    }
}
