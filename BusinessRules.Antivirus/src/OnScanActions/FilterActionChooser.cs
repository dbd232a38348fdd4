/*
 * Picks the FilterAction for a scanned transport or VSAPI message from the antivirus action
 * settings and writes it into the scan context; both OnMessageScanned overloads share
 * ChooseFilterAction. The rules are tried in a fixed order and the first match wins: blocked
 * corrupted objects, blocked protected objects, engine errors, timeouts, then infected or spam
 * results, with Pass as the fallback. The AntivirusSettings property must be set before any scan
 * is handled.
 */
using BusinessRules.Antivirus.AntivirusScannerService;
using Enterprise.Common;
using Enterprise.Configuration.Subsets.Antivirus;
using InterceptorContext;

namespace BusinessRules.Antivirus.OnScanActions
{
    public class FilterActionChooser
    {
        private readonly bool _removeMessageWhenCleanDeleteFails;

        public FilterActionChooser(bool removeMessageWhenCleanDeleteFails)
        {
            _removeMessageWhenCleanDeleteFails = removeMessageWhenCleanDeleteFails;
        }

        public void OnMessageScanned(IAntivirusMessageScanContext<AntivirusTransportMessage, AntivirusScannerResult> messageScanContext)
        {
            Guard.CheckNotNull(messageScanContext, "messageScanContext");
            messageScanContext.FilterAction = ChooseFilterAction(messageScanContext.ScanResult);
        }

        public void OnMessageScanned(IAntivirusMessageScanContext<VsapiMessage, AntivirusScannerResult> messageScanContext)
        {
            Guard.CheckNotNull(messageScanContext, "messageScanContext");
            messageScanContext.FilterAction = ChooseFilterAction(messageScanContext.ScanResult);
        }

        private FilterAction ChooseFilterAction(AntivirusScannerResult cumulativeScanResult)
        {
            var actionSettings = AntivirusSettings.ActionSettings;
            // Blocking a corrupted or protected object also rewrites EngineResult, so anything
            // that reads EngineResult afterwards sees Corrupted or PasswordProtected instead of
            // the engine's own verdict.
            if (actionSettings.Corrupted == AntivirusRestrictedAction.Block && cumulativeScanResult.CorruptedObjectFound())
            {
                cumulativeScanResult.EngineResult = Enterprise.Scanning.Antivirus.AntivirusScanResult.Corrupted;
                return FilterAction.Delete;
            }

            if (actionSettings.Protected == AntivirusRestrictedAction.Block && cumulativeScanResult.PasswordProtectedFound())
            {
                cumulativeScanResult.EngineResult = Enterprise.Scanning.Antivirus.AntivirusScanResult.PasswordProtected;
                return FilterAction.Delete;
            }

            // Both EngineError and Error map to the configured ErrorFilterAction, whatever the
            // Infected setting says.
            if (cumulativeScanResult.EngineResult == Enterprise.Scanning.Antivirus.AntivirusScanResult.EngineError || cumulativeScanResult.EngineResult == Enterprise.Scanning.Antivirus.AntivirusScanResult.Error)
            {
                return AntivirusSettings.ErrorFilterAction;
            }

            if (cumulativeScanResult.EngineResult == Enterprise.Scanning.Antivirus.AntivirusScanResult.Timeout)
            {
                return AntivirusSettings.TimeoutFilterAction;
            }

            var virusScanResultDestinationAction = actionSettings.Infected;
            // Infected or Spam results are deleted when the action is CleanOrDelete, or when it is
            // CleanOrStrip and the constructor flag is on; for example, CleanOrStrip with the flag
            // off leaves an Infected message at Pass.
            if (virusScanResultDestinationAction == AntivirusAction.CleanOrDelete ||
                (_removeMessageWhenCleanDeleteFails && virusScanResultDestinationAction == AntivirusAction.CleanOrStrip))
            {
                if (cumulativeScanResult.EngineResult == Enterprise.Scanning.Antivirus.AntivirusScanResult.Infected || cumulativeScanResult.EngineResult == Enterprise.Scanning.Antivirus.AntivirusScanResult.Spam)
                    return FilterAction.Delete;
            }

            return FilterAction.Pass;
        }

        public AntivirusSettings AntivirusSettings { get; set; }
    }
}
