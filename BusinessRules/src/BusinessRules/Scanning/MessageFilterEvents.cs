using Enterprise.Common.Logging;

namespace BusinessRules.Scanning
{
	/// <summary>
	/// Message protection processing events to log.
	/// </summary>
	public enum MessageFilterEvents
	{
		/// <summary>
		/// Logged at Medium severity; a skip is not an error.
		/// </summary>
		[EventSeverity(Enterprise.Common.Logging.EventSeverity.Medium)]
		WhiteListSkipped = 0
	}
}
