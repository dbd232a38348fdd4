/*
 * Builds every service the antivirus processors are constructed with, all rooted in one work
 * folder under the user's temp path, with settings held in memory rather than read from anywhere.
 * The constructor's order matters: the engine must exist before the configuration, which reads its
 * signature file and record count, and the configuration, object store and logger must exist
 * before the scanner pool that takes them. Several pairs of properties are given the same
 * instance, so the logger, the statistics sink and the server environment are each shared between
 * two roles. Each command makes its own instance, so nothing is kept between commands except what
 * lands on disk.
 */
using System;
using System.Diagnostics;
using System.IO;
using BusinessRules.Antivirus;
using BusinessRules.Antivirus.AntivirusScannerService;
using BusinessRules.Scanning.Logging;
using Configuration.SecurityForExchange.Antivirus;
using Configuration.SecurityForExchange.Notifications;
using Enterprise.Common.Logging;
using Enterprise.Common.Mailing;
using Enterprise.Configuration.Subsets.Antivirus;
using Enterprise.Configuration.Subsets.EmailSendingSettings;
using Enterprise.Configuration.Subsets.Notifications;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Logging;
using Enterprise.ObjectStore;
using Enterprise.Statistics;
using InterceptorContext;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;
using Stubs.Servers;

namespace ExchangeHost
{
    /// <summary>
    /// The stand-ins and services the starts are given: settings as an administrator would set
    /// them, the object store, backup, pickup folder and scanning log under the work folder, and a
    /// log written to the console.
    /// </summary>
    public sealed class HostServices : AntivirusProcessorServices
    {
        public HostServices()
        {
            // The folder name is fixed, so successive runs by the same user share the store,
            // backup, pickup folder and scanning log.
            WorkFolder = Path.Combine(Path.GetTempPath(), "ExchangeHost");
            Engine = new AntivirusEngine();
            // Needs Engine already set: CreateConfiguration records the signature file's write
            // time and the engine's record count as the update status.
            Configuration = CreateConfiguration(Engine);
            // One object serves both roles, so values Set in CreateConfiguration are what Load
            // returns to the processors.
            ConfigurationManager = Configuration;
            ObjectStore = new FileObjectStore(Path.Combine(WorkFolder, "store"));
            // With no category map, every entry goes only to the single all-events listener, which
            // writes it as one line on standard output through ConsoleLogFormatter; AutoFlush
            // makes each line appear as soon as it is logged.
            Logger = EventLogger = new Logger(new LogWriter(null, new TraceListener[]
            {
                new FlatFileTraceListener(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true }) { Formatter = new ConsoleLogFormatter() }
            }));
            // Uses ObjectStore, Engine, Logger and Configuration, so it must stay after them; the
            // exclusion settings are loaded once here, and the scanner's log entries carry the
            // component name "Scanner".
            ScannerServicePool = AntivirusScannerServicePoolFactory.Create(ObjectStore, Engine,
                new ComponentLogger<ScanningLoggerEvents>(Logger, "Scanner"), Configuration.Load<IAntivirusExclusionSettings3>());
            LicensingProvider = new UnlicensedLicensingProvider();
            BackupObjectInserter = new FolderBackupStorage(Path.Combine(WorkFolder, "backup"));
            EmailSender = new SmtpEmailSender(Path.Combine(WorkFolder, "pickup"), "antivirus@localhost");
            // The aggregating type is kept in Statistics so the commands can read its rows after
            // processing; the processors write to the same instance through StatisticsDataSink.
            StatisticsDataSink = Statistics = new AggregatingComponentDataSink();
            ScanningCsvLogger = new CsvFileDataLogger<ScanningLoggerMessage>(Path.Combine(WorkFolder, "scanning.csv"));
            // One environment object answers both for the server environment and for the server's
            // identity.
            var environment = new ExchangeServerEnvironment();
            ServerEnvironment = environment;
            ServerIdentityProvider = environment;
        }

        public string WorkFolder { get; private set; }

        public AntivirusEngine Engine { get; private set; }

        public InMemoryConfigurationService Configuration { get; private set; }

        public AggregatingComponentDataSink Statistics { get; private set; }

        /// <summary>
        /// Each Set returns the same service, so the chain fills one store and returns it.
        /// Transport and mailbox settings differ only in that transport also adds headers and a
        /// subject prefix, skips repeated scanning and cleans infected objects before deleting
        /// them, while mailbox deletes them outright; both block corrupted and protected objects,
        /// errors and timeouts after 60 seconds, and keep a backup copy of the original.
        /// </summary>
        private static InMemoryConfigurationService CreateConfiguration(AntivirusEngine engine)
        {
            var configuration = new InMemoryConfigurationService();
            // Loaded before the chain so that one notification subset object can be handed to all
            // three notification lists, infected, corrupted and protected.
            var notification = configuration.Load<IEmailProtectionNotificationSubset>();
            return configuration
                .Set<ITransportAntivirusGeneralSettings, bool>(s => s.ProtectionEnabled, true)
                .Set<ITransportAntivirusGeneralSettings, bool>(s => s.AddXHeaders, true)
                .Set<ITransportAntivirusGeneralSettings, bool>(s => s.AddSubjectPrefix, true)
                .Set<ITransportAntivirusGeneralSettings, bool>(s => s.SkipRepeatedScanning, true)
                .Set<ITransportAntivirusGeneralSettings, int>(s => s.TimeoutInSeconds, 60)
                .Set<ITransportAntivirusActionSettings, AntivirusAction>(s => s.Infected, AntivirusAction.CleanOrDelete)
                .Set<ITransportAntivirusActionSettings, AntivirusRestrictedAction>(s => s.Corrupted, AntivirusRestrictedAction.Block)
                .Set<ITransportAntivirusActionSettings, AntivirusRestrictedAction>(s => s.Protected, AntivirusRestrictedAction.Block)
                .Set<ITransportAntivirusActionSettings, bool>(s => s.SaveOriginalCopyToBackup, true)
                .Set<ITransportAntivirusActionSettings, FilterAction>(s => s.ErrorFilterAction, FilterAction.Block)
                .Set<ITransportAntivirusActionSettings, FilterAction>(s => s.TimeoutFilterAction, FilterAction.Block)
                .Set<IMailboxAntivirusGeneralSettings, bool>(s => s.ProtectionEnabled, true)
                .Set<IMailboxAntivirusGeneralSettings, int>(s => s.TimeoutInSeconds, 60)
                .Set<IMailboxAntivirusActionSettings, AntivirusAction>(s => s.Infected, AntivirusAction.Delete)
                .Set<IMailboxAntivirusActionSettings, AntivirusRestrictedAction>(s => s.Corrupted, AntivirusRestrictedAction.Block)
                .Set<IMailboxAntivirusActionSettings, AntivirusRestrictedAction>(s => s.Protected, AntivirusRestrictedAction.Block)
                .Set<IMailboxAntivirusActionSettings, bool>(s => s.SaveOriginalCopyToBackup, true)
                .Set<IMailboxAntivirusActionSettings, FilterAction>(s => s.ErrorFilterAction, FilterAction.Block)
                .Set<IMailboxAntivirusActionSettings, FilterAction>(s => s.TimeoutFilterAction, FilterAction.Block)
                .Set<IAntivirusExclusionSettings3, IAntivirusExcludedFileMasksSettings>(s => s.ExcludedFileMasks, configuration.Load<IAntivirusExcludedFileMasksSettings>())
                .Set<IAntivirusUpdateStatusSubset, DateTime?>(s => s.IssueDate, File.GetLastWriteTimeUtc(engine.SignaturesPath))
                .Set<IAntivirusUpdateStatusSubset, long>(s => s.NumberOfRecords, engine.GetNumberOfRecords())
                .Set<IEmailSendingSettingsSubset, string>(s => s.AdministratorEmailAddress, "administrator@localhost")
                .Set<IEmailProtectionNotificationSubset, bool>(s => s.SendEmailToAdministrator, true)
                .Set<INotificationListSubset, IEmailProtectionNotificationSubset>(s => s.InfectedObjectNotificationSubset, notification)
                .Set<INotificationListSubset, IEmailProtectionNotificationSubset>(s => s.CorruptedObjectNotificationSubset, notification)
                .Set<INotificationListSubset, IEmailProtectionNotificationSubset>(s => s.ProtectedObjectNotificationSubset, notification);
        }
    }
}
