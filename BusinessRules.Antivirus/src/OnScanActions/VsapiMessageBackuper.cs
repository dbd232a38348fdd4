/*
 * Decides, after a VSAPI message part has been scanned, whether its original copy goes to backup,
 * and if so fills the backup record from the message, the scan result and the antivirus settings.
 * OnMessageScanned checks the context, asks IsToStoreInBackup, passes the message and its original
 * copy to the inherited BackupMessage with a callback that sets named fields, then marks the
 * context as backed up. AntivirusSettings must be assigned before OnMessageScanned runs:
 * IsToStoreInBackup throws an ApplicationException when it is null.
 */
using System;
using System.IO;
using BackupServices.ClientFacade;
using BusinessRules.Antivirus.AntivirusScannerService;
using BusinessRules.Antivirus.ScanningTaskEventHandlers;
using BusinessRules.Scanning;
using Common;
using Enterprise.Common;
using Enterprise.Configuration.ClientHolder;
using Enterprise.Configuration.ClientHolder.Interfaces;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Scanning.Antivirus;
using Mailbox.Scanner;
using QuarantineBackup.Adapters.LegacyInterop;

namespace BusinessRules.Antivirus.OnScanActions
{
    /// <summary>
    /// Processes a passed message for backup
    /// </summary>
    public abstract class VsapiMessageBackuper : Backuper
    {
        /// <summary>
        /// Backup settings
        /// </summary>
        public AntivirusSettings AntivirusSettings { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VsapiMessageBackuper"/> class
        /// </summary>
        /// <param name="serverEnvironment">The <see cref="IExchangeServerEnvironment">environment</see> of the server on which Exchange is running</param>
        /// <param name="configurationManager">Configuration manager</param>
        protected VsapiMessageBackuper(
            IExchangeServerEnvironment serverEnvironment, IConfigurationManager configurationManager)
            : base(serverEnvironment, configurationManager)
        {
        }

        /// <summary>
        /// Backuping message
        /// </summary>
        /// <param name="messageScanContext">Message scan context</param>
        public void OnMessageScanned(IAntivirusMessageScanContext<VsapiMessage, AntivirusScannerResult> messageScanContext)
        {
            AdvancedGuard.CheckValuesNotNull(new { messageScanContext });
            // Only an enabled "save original copy" setting combined with an infected verdict or a
            // filter action other than Pass leads to backup; otherwise the method returns and
            // WasBackuped is not set.
            if (IsToStoreInBackup(messageScanContext) == false) return;
            BackupMessage(
                messageScanContext.Message, messageScanContext.OriginalCopy,
                saveableObject =>
                    {
                        // Message
                        saveableObject["FromAddress"] = messageScanContext.Message.From;
                        saveableObject["ToAddresses"] = messageScanContext.Message.To;
                        saveableObject["CcAddresses"] = messageScanContext.Message.Cc;
                        // Scan
                        saveableObject["EngineDatabaseCreationTime"] = 
                            AntivirusSettings.UpdateStatus.IssueDate;
                        // Attachments get a name derived from their file name; a message body gets
                        // one built from its subject.
                        saveableObject["ObjectName"] = GetObjectFileName(messageScanContext);
                        // The backup path combines database, mailbox and folder, normalised by
                        // MakeMessagePath.
                        saveableObject["Path"] = MakeMessagePath(messageScanContext.Message);
                        saveableObject["VirusScanResult"] = messageScanContext.ScanResult.EngineResult;
                        saveableObject["Virus"] = messageScanContext.ScanResult.GetFoundViruses();
                        // Any part type other than MessageBody is recorded as an attachment.
                        saveableObject["Type"] = 
                            (messageScanContext.Message.PartType == MessagePartType.MessageBody)
                                ? BackupObjectType.Message
                                : BackupObjectType.Attachment;
                    });
            // Set only after BackupMessage has returned, so the flag stays unset if the backup
            // call throws.
            messageScanContext.WasBackuped = true;
        }

        /// <summary>
        /// Creates message path as DATABASE_NAME\MAILBOX_NAME\FOLDER_NAME
        /// </summary>
        /// <param name="message">An <see cref="IVsapiMessage">object</see> for which the path to create</param>
        /// <returns>Path as DATABASE_NAME\MAILBOX_NAME\FOLDER_NAME</returns>
        public static string MakeMessagePath(IVsapiMessage message)
        {
            // All forward slashes become backslashes, so mixed separators are treated alike.
            var fullPath = (message.DatabaseName + "\\" + message.MailboxName + "\\" + message.FolderName).Replace("/", "\\");
            // Dropping empty segments removes doubled and edge separators. For example, database
            // "DB1/", mailbox "" and folder "Inbox/Sub" give "DB1\\\Inbox\Sub", which becomes
            // "DB1\Inbox\Sub".
            return string.Join("\\", fullPath.Split(@"\".ToCharArray(), StringSplitOptions.RemoveEmptyEntries));
        }

        private bool IsToStoreInBackup(IMessageScanContext<VsapiMessage, AntivirusScannerResult> messageScanContext)
        {
            // GetNotNull throws the given ApplicationException when the settings property is null.
            var settings = AntivirusSettings.GetNotNull(() => new ApplicationException("Settings equals null"));
            return settings.ActionSettings.SaveOriginalCopyToBackup &&
                   (messageScanContext.ScanResult.EngineResult == AntivirusScanResult.Infected 
                   || messageScanContext.FilterAction != InterceptorContext.FilterAction.Pass);
        }

        /// <summary>
        /// Chooses the name stored as ObjectName in the backup record.
        /// </summary>
        private string GetObjectFileName(IMessageScanContext<VsapiMessage, AntivirusScannerResult> messageScanContext)
        {
            return messageScanContext.Message.PartType != MessagePartType.MessageBody
                       ? GetValidFileName(messageScanContext.Message.FileName)
                       : CreateMessageFileName(messageScanContext.Message.Subject);
        }
    }
}
