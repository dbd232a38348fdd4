/*
 * Lists the events logged around Process: started and succeeded at medium severity, and failed at
 * error severity, chosen from the result's Failed flag.
 */
using Enterprise.Common.Logging;

namespace BusinessRules.Scanning
{
	/// <summary>
	/// Types of message processing events.
	/// </summary>
	public enum MessageProcessorEvents
	{
		[EventSeverity(Enterprise.Common.Logging.EventSeverity.Medium)]
		MessageProcessingStarted,

		[EventSeverity(Enterprise.Common.Logging.EventSeverity.Medium)]
		MessageProcessingSucceeded,

		[EventSeverity(Enterprise.Common.Logging.EventSeverity.Error)]
		MessageProcessingFailed
	}
}
