namespace Enterprise.Configuration.Subsets.Notifications
{
    /// <summary>
    /// Who is told about one kind of found object, and how.
    /// </summary>
    public interface IEmailProtectionNotificationSubset
    {
        bool SendEmailToAdministrator { get; }

        bool SendEmailToSender { get; }

        bool SendEmailToRecipients { get; }

        bool SendEmailToAdditionalAddresses { get; }

        /// <summary>
        /// Addresses separated by ';' or ','.
        /// </summary>
        string AdditionalAddresses { get; }

        bool ReportToEventLog { get; }
    }
}
