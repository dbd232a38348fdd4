namespace BusinessRules.Antivirus
{
    using BusinessRules.Antivirus.AntivirusScannerService;
    using BusinessRules.Scanning;
    using BusinessRules.Scanning.Transport;
    using Enterprise.Common.Interop;
    using Enterprise.Common.IO;
    using Enterprise.Common.Logging;
    using Enterprise.Common.XmlSerialization;
    using Enterprise.Scanning.Antivirus;
    using InterceptorContext;
    using Transport.Antivirus.Interfaces;

    /// <summary>
    /// Abstract Antivirus Transport restriction message processor.
    /// </summary>
    public abstract class AntivirusTransportProcessor : 
        MessageProcessor<AntivirusTransportMessage>, 
        IAntivirusTransportProcessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AntivirusTransportProcessor" /> class.
        /// </summary>
        /// <param name="xmlSerializerProvider">The XML serializer provider.</param>
        /// <param name="logger">The logger.</param>
        protected AntivirusTransportProcessor(
            IXmlSerializerProvider xmlSerializerProvider,
            IComponentLogger<MessageProcessorEvents> logger)
            : 
                base(xmlSerializerProvider, logger)
        {
        }  
    }
}
