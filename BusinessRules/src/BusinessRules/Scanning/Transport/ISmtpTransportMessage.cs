/*
 * Extends the transport message with the SMTP session's hello domain and client address.
 */
namespace BusinessRules.Scanning.Transport
{
	public interface ISmtpTransportMessage : ITransportMessage
	{
		string SessionHelloDomain { get; set; }
		string SessionClientAddress { get; set; }
	}
}
