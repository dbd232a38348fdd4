namespace Transport.Antivirus.Interfaces
{
    /// <summary>
    /// The antivirus processor the transport agent calls for messages.
    /// </summary>
    public interface IAntivirusTransportProcessor : InterceptorContext.IMessageProcessor
    {
    }
}
