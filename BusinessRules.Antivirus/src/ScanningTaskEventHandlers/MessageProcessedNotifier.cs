/*
 * Handles a processed-message event for an antivirus scan context wrapped in DataEventArgs; the
 * handler body performs no action.
 */
using Enterprise.Common;
using BusinessRules.Antivirus.AntivirusScannerService;
using Enterprise.Scanning.Antivirus;
using InterceptorContext;

namespace BusinessRules.Antivirus.ScanningTaskEventHandlers
{
    public class MessageProcessedNotifier
    {
        public void OnMessageProcessed(DataEventArgs<IAntivirusMessageScanContext<IMessage, AntivirusScannerResult>> context)
        {
        }
    }
}
