namespace BusinessRules.Scanning.Transport
{
	/// <summary>
	/// Describes message containing for a specific transport.
	/// </summary>
	public interface ITransportMessage : InterceptorContext.IMessage
	{
		/// <summary>
		/// Gets or sets the message ID.
		/// </summary>
		string MessageId { get; set; }

		/// <summary>
		/// Gets or sets the message headers.
		/// </summary>
		MessageHeader[] Headers { get; set; }
	}
}
