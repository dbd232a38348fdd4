using Enterprise.Notifications;
using Enterprise.Notifications.Providers;
using Mailbox.Scanner;

namespace BusinessRules.Antivirus.Notification
{
    /// <summary>
    /// Provides a set of vsapi message properties
    /// </summary>
    public sealed class AntivirusVsapiMessageEntityProvider : EntityProviderBase
    {
        /// <summary>
        /// These placeholder names have to match the ones used by VSAPI notification templates.
        /// </summary>
        private const string MailboxName = "MAILBOX_NAME";
        private const string DatabaseName = "DATABASE_NAME";
        private const string FileName = "FILE_NAME";
        private const string FolderName = "FOLDER_NAME";

        /// <summary>
        /// Initializes a new instance of the <see cref="AntivirusVsapiMessageEntityProvider"/> class
        /// </summary>
        /// <param name="baseProvider">The <see cref="IEntityValueProvider">provider</see> asked for the other entities</param>
        /// <param name="message">A <see cref="IVsapiMessage">message</see> to retrieve properties from</param>
        public AntivirusVsapiMessageEntityProvider(
            IEntityValueProvider baseProvider, IVsapiMessage message)
            : base(baseProvider)
        {
            // Values are read lazily from the message, so changes made after construction show up
            // in the template output.
            RegisterGetProperty(MailboxName, () => message.MailboxName);
            RegisterGetProperty(DatabaseName, () => message.DatabaseName);
            RegisterGetProperty(FileName, () => message.FileName);
            RegisterGetProperty(FolderName, () => message.FolderName);
        }
    }
}
