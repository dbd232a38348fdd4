namespace Mailbox.Scanner
{
    /// <summary>
    /// The antivirus processor VSAPI calls for mailbox message parts.
    /// </summary>
    public interface IAntivirusVsapiProcessor : InterceptorContext.IMessageProcessor
    {
    }
}
