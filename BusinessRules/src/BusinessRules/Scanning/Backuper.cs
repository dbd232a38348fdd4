/*
 * Records a backup entry for a scanned mail message through an inserter that the subclass
 * supplies. BackupMessage logs the subject at verbose level and asks the inserter for a saveable
 * object. It fills that object with the server identity, the installation identifier, the store
 * object and the message header fields, lets the caller add its own properties, then saves it.
 * BackupMessageFormat must be set before any backup. CreateMessageFileName turns a raw name into a
 * .eml file name by stripping characters the file system rejects.
 */
using System;
using System.IO;
using System.Linq;
using Common;
using Enterprise.Common;
using Enterprise.Common.Logging;
using Enterprise.Configuration.ClientHolder.Interfaces;
using Enterprise.Configuration.Subsets.Updates;
using QuarantineBackup.Adapters.LegacyInterop;
using InterceptorContext;

namespace BusinessRules.Scanning
{
    public abstract class Backuper
    {
        private const string EmlFileNameExtension = ".eml";
        private readonly Guid _installationIdentifier;
        private readonly IExchangeServerEnvironment _serverEnvironment;

        protected Backuper(IExchangeServerEnvironment serverEnvironment, IConfigurationManager configurationManager)
        {
            AdvancedGuard.CheckValuesNotNull(new { serverEnvironment, configurationManager });

            _serverEnvironment = serverEnvironment;
            // The installation identifier is read once here and reused for every backup made by
            // this instance.
            _installationIdentifier =
                configurationManager.Load<IInstallationIdentitySubset>().InstallationIdentifier;
        }
        
        public string BackupMessageFormat { get; set; }

        protected abstract IComponentLogger GetLogger();
        protected abstract IBackupObjectInserter GetBackupObjectInserter();

        protected void BackupMessage(IMessage message, Enterprise.ObjectStore.IStoreObject storeObject,
            Action<ISaveableObject> customPropertiesSetter)
        {
            AdvancedGuard.CheckValuesNotNull(new {message, storeObject, customPropertiesSetter});

            // Checked on every call because the format is a settable property; the subject is its
            // only argument, so a format containing {1} makes string.Format throw FormatException.
            Guard.CheckNotNull(BackupMessageFormat, "BackupMessageFormat");
            
            Guard.GetNotNull(GetLogger(), () => new ContractViolationException("GetLogger() return null"))
                .Write(EventSeverity.Verbose, string.Format(BackupMessageFormat, message.Subject));

            // GetLogger and GetBackupObjectInserter are called on each backup, not cached, and a
            // null from either is reported as a ContractViolationException.
            ISaveableObject saveableObject =
                Guard.GetNotNull(GetBackupObjectInserter(),
                    () => new ContractViolationException("GetBackupObjectInserter() return null")).CreateSaveableObject();

            saveableObject["VirtualServerName"] = _serverEnvironment.VirtualServerName;
            saveableObject["ClusterName"] = _serverEnvironment.ClusterName;
            saveableObject["ServerHostName"] = _serverEnvironment.ServerHostName;
            saveableObject["InstallationId"] = _installationIdentifier;
            saveableObject.ObjectInStore = storeObject;
            // The store object is attached both as an object and as its Id formatted with the "B"
            // specifier.
            saveableObject["StoreObjectID"] = storeObject.Id.ToString("B");
            saveableObject["FromAddress"] = message.From;
            saveableObject["Subject"] = message.Subject;
            saveableObject["ToAddresses"] = message.AllRecipientEmailAddresses;
            saveableObject["TimeReceived"] = message.DeliveryTime;
            saveableObject["TimeSent"] = message.SubmitTime;

            // The caller's setter runs after the standard fields, so it can add to or overwrite
            // them, and before Save, so its values are persisted.
            customPropertiesSetter(saveableObject);

            saveableObject.Save();
        }

        protected string CreateMessageFileName(string rawFileName)
        {
            // Example: "Re: report?" becomes "Re report.eml" on Windows, where ':' and '?' are
            // invalid; a null or empty name yields just ".eml".
            return GetValidFileName(rawFileName) + EmlFileNameExtension;
        }

        protected string GetValidFileName(string fileName)
        {
            // A null name is treated as empty; every character listed by
            // Path.GetInvalidFileNameChars is dropped and the remaining characters keep their
            // order.
            return new string(
                (fileName ?? string.Empty).ToCharArray().Where(c => !Path.GetInvalidFileNameChars().Contains(c)).
                                           ToArray());
        }
    }
}
