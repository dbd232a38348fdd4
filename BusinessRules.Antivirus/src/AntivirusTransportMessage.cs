/*
 * Transport message that carries AntivirusStamp, the value that AntivirusStampModifier sets after
 * a scan.
 */
using BusinessRules.Scanning.Transport;
using Transport.Antivirus.Interfaces;

namespace BusinessRules.Antivirus
{
    public class AntivirusTransportMessage : TransportMessage, IAntivirusTransportMessage
    {
        public uint AntivirusStamp { get; set; }
    }
}
