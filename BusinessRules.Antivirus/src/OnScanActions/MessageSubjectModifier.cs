/*
 * Prepends the configured prefix to the subject of an infected transport message when
 * AddSubjectPrefix is on. AntivirusSettings is dereferenced without a null check, so it must be
 * set before any scan event.
 */
using BusinessRules.Antivirus.AntivirusScannerService;
using Enterprise.Common;
using Enterprise.Scanning.Antivirus;

namespace BusinessRules.Antivirus.OnScanActions
{
    public class MessageSubjectModifier
    {
        public void OnMessageScanned(IAntivirusMessageScanContext<AntivirusTransportMessage, AntivirusScannerResult> messageScanContext)
        {
            Guard.CheckNotNull(messageScanContext, "messageScanContext");

            if (AntivirusSettings.AddSubjectPrefix &&
                messageScanContext.ScanResult.EngineResult == AntivirusScanResult.Infected)
            {
                // The prefix is prepended on each call, so handling the same message twice adds it
                // twice.
                messageScanContext.Message.Subject = AntivirusSettings.ObjectDeletedSubjectPrefix + messageScanContext.Message.Subject;            
            }
        }

        public TransportAntivirusSettings AntivirusSettings { get; set; }
    }
}
