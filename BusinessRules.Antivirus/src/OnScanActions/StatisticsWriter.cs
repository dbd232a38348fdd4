/*
 * Turns each scanned transport or VSAPI message into one AntivirusStatisticsSchema record and
 * hands it to a data sink supplied by the subclass. Both OnMessageScanned overloads reduce the
 * context to the engine verdict, the chosen filter action and the message size, and then share
 * Write. Write adds the fixed source given at construction and the current server identifier.
 */
using BusinessRules.Antivirus.AntivirusScannerService;
using Enterprise.Common;
using Enterprise.Scanning.Antivirus;
using Enterprise.Statistics;
using Mailbox.Scanner;
using InterceptorContext;

namespace BusinessRules.Antivirus.OnScanActions
{
    public abstract class StatisticsWriter
    {
        private readonly AntivirusStatisticsElementSource _dataSource;
        private readonly Common.IExchangeServerIdentityProvider _exchangeServerIdentityProvider;

        /// <summary>
        /// Called once for every record written; the sink is not cached by this class.
        /// </summary>
        protected abstract IComponentDataSink GetStatisticsDataSink();

        protected StatisticsWriter(AntivirusStatisticsElementSource dataSource, Common.IExchangeServerIdentityProvider exchangeServerIdentityProvider)
        {
            AdvancedGuard.CheckValuesNotNull(exchangeServerIdentityProvider);

            _dataSource = dataSource;
            _exchangeServerIdentityProvider = exchangeServerIdentityProvider;
        }

        public void OnMessageScanned(IAntivirusMessageScanContext<AntivirusTransportMessage, AntivirusScannerResult> messageScanContext)
        {
            Guard.CheckNotNull(messageScanContext, "messageScanContext");
            Write(
                messageScanContext.ScanResult.EngineResult,
                messageScanContext.FilterAction,
                (ulong)messageScanContext.Message.Size);
        }

        public void OnMessageScanned(IAntivirusMessageScanContext<VsapiMessage, AntivirusScannerResult> messageScanContext)
        {
            Guard.CheckNotNull(messageScanContext, "messageScanContext");
            Write(
                messageScanContext.ScanResult.EngineResult,
                messageScanContext.FilterAction,
                (ulong)messageScanContext.Message.Size);
        }

        /// <summary>
        /// ServerIdentifier is read from the provider at write time rather than stored at
        /// construction, so each record carries whatever the provider returns at that moment.
        /// </summary>
        private void Write(AntivirusScanResult scanResult, FilterAction action, ulong size)
        {
            GetStatisticsDataSink().PutData(
                new AntivirusStatisticsSchema
                    {
                        Source = _dataSource,
                        Verdict = scanResult,
                        Action = action,
                        Size = size,
                        ServerIdentifier = _exchangeServerIdentityProvider.ServerIdentifier
                    });
        }
    }
}
