/*
 * Fallback processor for transport messages that marks the message with an error interceptor
 * status header before the base property update.
 */
namespace BusinessRules.Scanning.Transport
{
	public class TransportFallbackProcessor<TMessage> : FallbackProcessor<TMessage> where TMessage : ITransportMessage, new()
	{
		public InterceptorStatusHeaderFactory InterceptorStatusHeaderFactory { get; set; }

		protected override void UpdateProperties(ProcessorTask<TMessage> task)
		{
			var message = task.Message;
			// This replaces any existing headers with a one-element array.
			// InterceptorStatusHeaderFactory must be set beforehand.
			message.Headers = new[] {InterceptorStatusHeaderFactory.Create(InterceptorContext.InterceptorStatus.Error)};
			base.UpdateProperties(task);
		}
	}
}
