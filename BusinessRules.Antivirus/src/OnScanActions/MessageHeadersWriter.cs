/*
 * When AddXHeaders is on in the transport settings, puts two headers on a scanned transport
 * message: an interceptor status header marking antivirus intervention and a verdict header, named
 * by VerdictHeaderName, that holds the engine result as text.
 */
using BusinessRules.Antivirus.AntivirusScannerService;
using BusinessRules.Scanning.Transport;
using Enterprise.Common;
using InterceptorContext;
using Transport.Antivirus.Interfaces;

namespace BusinessRules.Antivirus.OnScanActions
{
    public class MessageHeadersWriter
    {
        public TransportAntivirusSettings AntivirusSettings { get; set; }

        public InterceptorStatusHeaderFactory InterceptorStatusHeaderFactory { get; set; }

        public string VerdictHeaderName { get; set; }

        public void OnMessageScanned(IAntivirusMessageScanContext<AntivirusTransportMessage, AntivirusScannerResult> messageScanContext)
        {
            Guard.CheckNotNull(messageScanContext, "messageScanContext");

            if (!AntivirusSettings.AddXHeaders)
                return;

            // The verdict value is the enum member's name from ToString, for example NoVirus or
            // Infected.
            var newHeaders = new MessageHeader[]
                                 {
                                     InterceptorStatusHeaderFactory.Create(InterceptorStatus.AntivirusIntervention),
                                     new MessageHeader { Name = VerdictHeaderName, Value = messageScanContext.ScanResult.EngineResult.ToString() }
                                 };

            messageScanContext.Message.Headers = newHeaders;
        }
    }
}
