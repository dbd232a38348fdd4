using BusinessRules.Antivirus.AntivirusScannerService;
using BusinessRules.Scanning.Logging;
using Common;
using Enterprise.Common.Logging;
using Enterprise.Common.Mailing;
using Enterprise.Common.Patterns.ObjectsPooling;
using Enterprise.Configuration.ClientHolder.Interfaces;
using Enterprise.Licensing;
using Enterprise.ObjectStore;
using Enterprise.Statistics;
using QuarantineBackup.Adapters.LegacyInterop;

namespace BusinessRules.Antivirus
{
    /// <summary>
    /// The services of the host that the antivirus starts join their classes with.
    /// </summary>
    public class AntivirusProcessorServices
    {
        public IConfigurationManager ConfigurationManager { get; set; }

        public IObjectStore ObjectStore { get; set; }

        public IObjectsPool<IAntivirusScannerService> ScannerServicePool { get; set; }

        public ILicensingProvider LicensingProvider { get; set; }

        public IBackupObjectInserter BackupObjectInserter { get; set; }

        public IEmailSender EmailSender { get; set; }

        /// <summary>
        /// The product log: the components' entries and the notifications.
        /// </summary>
        public ILogger Logger { get; set; }

        /// <summary>
        /// Where notifications are reported as events.
        /// </summary>
        public ILogger EventLogger { get; set; }

        public IComponentDataSink StatisticsDataSink { get; set; }

        public ICsvDataLogger<ScanningLoggerMessage> ScanningCsvLogger { get; set; }

        public IExchangeServerEnvironment ServerEnvironment { get; set; }

        public IExchangeServerIdentityProvider ServerIdentityProvider { get; set; }
    }
}
