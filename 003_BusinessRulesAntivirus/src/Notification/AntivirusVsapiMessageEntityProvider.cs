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
        /// <param name="message">A <see cref="IVsapiMessage">message</see> to retrieve properties from</param>
        /// <param name="resourcePathBuilder">A <see cref="IResourcePathBuilder">builder</see> of the resource path</param>
        /// <param name="manifestSection">A <see cref="ManifestSection">section</see> of the resource manifest</param>
        public AntivirusVsapiMessageEntityProvider(
            IVsapiMessage message, IResourcePathBuilder resourcePathBuilder, ManifestSection manifestSection)
            : base(resourcePathBuilder, manifestSection)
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
