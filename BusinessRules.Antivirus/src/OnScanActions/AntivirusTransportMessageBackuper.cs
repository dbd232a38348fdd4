/*
 * Saves the original copy of a scanned transport message to backup when the settings ask for it
 * and the message is infected or was not passed. It fills the saved object's fields with scan
 * details. The derived type supplies the server environment and configuration manager to the base
 * class. The inherited BackupMessage and CreateMessageFileName do the storage and naming.
 * AntivirusSettings must be assigned before OnMessageScanned, or IsToStoreInBackup throws
 * ApplicationException.
 */
using System;
using BusinessRules.Antivirus.AntivirusScannerService;
using BusinessRules.Scanning;
using Common;
using Enterprise.Common;
using Enterprise.Configuration;
using Enterprise.Configuration.ClientHolder.Interfaces;
using Enterprise.Scanning.Antivirus;
using InterceptorContext;
using QuarantineBackup.Adapters.LegacyInterop;

namespace BusinessRules.Antivirus.OnScanActions
{
    public abstract class AntivirusTransportMessageBackuper : Scanning.Backuper
    {
        protected AntivirusTransportMessageBackuper(IExchangeServerEnvironment serverEnvironment, IConfigurationManager configurationManager)
            :base(serverEnvironment, configurationManager)
        {

        }

        public void OnMessageScanned(IAntivirusMessageScanContext<AntivirusTransportMessage, AntivirusScannerResult> messageScanContext)
        {
            AdvancedGuard.CheckValuesNotNull(messageScanContext);

            if (!IsToStoreInBackup(messageScanContext))
            {
                return;
            }

            // The callback fills the saved object's metadata: the engine database issue date, the
            // file name built from the subject, the engine result, the viruses found and the
            // object type.
            BackupMessage(messageScanContext.Message, messageScanContext.OriginalCopy, (saveableObject) =>
            {
                saveableObject["EngineDatabaseCreationTime"] = AntivirusSettings.UpdateStatus.IssueDate;
                saveableObject["ObjectName"] = CreateMessageFileName(messageScanContext.Message.Subject);
                saveableObject["VirusScanResult"] = messageScanContext.ScanResult.EngineResult;
                saveableObject["Virus"] = messageScanContext.ScanResult.GetFoundViruses();
                saveableObject["Type"] = BackupServices.ClientFacade.BackupObjectType.Message; 
            });

            // This is set only after BackupMessage returns, so an exception during backup leaves
            // the flag unchanged.
            messageScanContext.WasBackuped = true;
        }

        public AntivirusSettings AntivirusSettings { get; set; }

        private bool IsToStoreInBackup(IMessageScanContext<AntivirusTransportMessage, AntivirusScannerResult> messageScanContext)
        {
            var settings = Guard.GetNotNull(AntivirusSettings, () => new ApplicationException("Settings equals null"));

            // Example: with SaveOriginalCopyToBackup on, a clean message whose FilterAction is not
            // Pass is still backed up; with it off, nothing is.
            return settings.ActionSettings.SaveOriginalCopyToBackup &&
                   (messageScanContext.ScanResult.EngineResult == AntivirusScanResult.Infected ||
                    messageScanContext.FilterAction != FilterAction.Pass);
        }
    }
}
