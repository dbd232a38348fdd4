/*
 * After a transport message is scanned, sets its AntivirusStamp from the issue date of the
 * antivirus update status when a later scan may be skipped, and from null otherwise. Skipping
 * applies when the SkipRepeatedScanning setting is on and the engine reported Ok or NoVirus, or
 * when a corrupted or password-protected object was let through with FilterAction.Pass.
 * AntivirusSettings must be assigned before OnMessageScanned runs. The second test reads the
 * filter action already stored in the scan context, so it depends on that action having been
 * chosen beforehand.
 */
using BusinessRules.Antivirus.AntivirusScannerService;
using BusinessRules.Scanning;
using Enterprise.Common;
using InterceptorContext;
using Transport.Antivirus.Interfaces;
using Enterprise.Scanning.Antivirus.Processor;

namespace BusinessRules.Antivirus.OnScanActions
{
    public class AntivirusStampModifier
    {
        public AntivirusSettings AntivirusSettings { get; set; }

        public void OnMessageScanned(IAntivirusMessageScanContext<AntivirusTransportMessage, AntivirusScannerResult> messageScanContext)
        {
            Guard.CheckNotNull(messageScanContext, "messageScanContext");

            var canSkipRepeatedScan = ComesWithinSkippingOfRepeatedScanning(messageScanContext) ||
                          CorruptedOrProtectedObjectWasPassed(messageScanContext);

            var message = messageScanContext.Message;
            message.AntivirusStamp = VersionCalculator.CalculateVersion(
                canSkipRepeatedScan ? AntivirusSettings.UpdateStatus.IssueDate :  null);
        }

        private bool ComesWithinSkippingOfRepeatedScanning(IMessageScanContext<AntivirusTransportMessage, AntivirusScannerResult> messageScanContext)
        {
            var avResult = messageScanContext.ScanResult.EngineResult;
            return AntivirusSettings.PerformanceSettings.SkipRepeatedScanning &&
                   (avResult == Enterprise.Scanning.Antivirus.AntivirusScanResult.Ok ||
                    avResult == Enterprise.Scanning.Antivirus.AntivirusScanResult.NoVirus);
        }

        private static bool CorruptedOrProtectedObjectWasPassed(IMessageScanContext<AntivirusTransportMessage, AntivirusScannerResult> messageScanContext)
        {
            var avResult = messageScanContext.ScanResult.EngineResult;
            var filterAction = messageScanContext.FilterAction;

            // The filter action comes from the scan context, so such an object counts only when it
            // was actually let through and not deleted.
            return filterAction == FilterAction.Pass &&
                   (avResult == Enterprise.Scanning.Antivirus.AntivirusScanResult.Corrupted ||
                    avResult == Enterprise.Scanning.Antivirus.AntivirusScanResult.PasswordProtected);
        }
    }
}
