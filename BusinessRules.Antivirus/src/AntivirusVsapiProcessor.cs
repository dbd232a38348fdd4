/*
 * Abstract base for processors of VsapiMessage items, the counterpart of
 * AntivirusTransportProcessor for transport messages; it adds no behavior and only passes the XML
 * serializer provider and logger on to MessageProcessor.
 */
using Enterprise.Common.IO;
using Enterprise.Common.Logging;
using Enterprise.Common.XmlSerialization;
using Mailbox.Scanner;
using BusinessRules.Antivirus.AntivirusScannerService;
using BusinessRules.Scanning;
using Enterprise.Scanning.Antivirus;
using InterceptorContext;

namespace BusinessRules.Antivirus
{
    public abstract class AntivirusVsapiProcessor : MessageProcessor<VsapiMessage>, IAntivirusVsapiProcessor
    {
        protected AntivirusVsapiProcessor(IXmlSerializerProvider xmlSerializerProvider, IComponentLogger<MessageProcessorEvents> logger)
            : base(xmlSerializerProvider, logger)
        {
        }
    }
}
