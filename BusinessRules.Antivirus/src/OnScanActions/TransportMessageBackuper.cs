/*
 * Gives the base transport backuper the logger and the backup object inserter chosen by the
 * caller. The server environment and configuration manager go straight to the base constructor.
 * The two getters return the stored instances unchanged, in the same shape as the mailbox
 * backuper.
 */
using Common;
using Enterprise.Common;
using Enterprise.Common.Logging;
using Enterprise.Configuration.ClientHolder.Interfaces;
using QuarantineBackup.Adapters.LegacyInterop;

namespace BusinessRules.Antivirus.OnScanActions
{
    /// <summary>
    /// The backuper of the transport start, over the backup storage and logger it is given.
    /// </summary>
    public sealed class TransportMessageBackuper : AntivirusTransportMessageBackuper
    {
        private readonly IComponentLogger _logger;
        private readonly IBackupObjectInserter _backupObjectInserter;

        public TransportMessageBackuper(IExchangeServerEnvironment serverEnvironment, IConfigurationManager configurationManager,
            IComponentLogger logger, IBackupObjectInserter backupObjectInserter)
            : base(serverEnvironment, configurationManager)
        {
            // The base constructor has already run with the environment and configuration when
            // this check of the two local arguments happens.
            AdvancedGuard.CheckValuesNotNull(new { logger, backupObjectInserter });

            _logger = logger;
            _backupObjectInserter = backupObjectInserter;
        }

        protected override IComponentLogger GetLogger()
        {
            return _logger;
        }

        protected override IBackupObjectInserter GetBackupObjectInserter()
        {
            return _backupObjectInserter;
        }
    }
}
