namespace BusinessRules.Scanning.Transport
{
	/// <summary>
	/// Represents message to scan passed to scanning subsystem by message transport layer.
	/// </summary>
	public class TransportMessage : Message, ITransportMessage
	{
		/// <summary>
		/// Initializes new instance of <see cref="TransportMessage"/>
		/// </summary>
		public TransportMessage()
		{
			// Starts as an empty string, not null.
			MessageId = string.Empty;
			// Starts as an empty array, so Headers is never null on a new message.
			Headers = new MessageHeader[0];
		}

		/// <summary>
		/// Gets or sets the message ID.
		/// </summary>
		public string MessageId { get; set; }

		/// <summary>
		/// Gets or sets the message headers.
		/// </summary>
		public MessageHeader[] Headers { get; set; }
	}
}
