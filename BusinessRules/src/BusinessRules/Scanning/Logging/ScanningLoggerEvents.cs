namespace BusinessRules.Scanning.Logging
{
	/// <summary>
	/// Scanning logging events.
	/// </summary>
	public enum ScanningLoggerEvents
	{
		/// <summary>
		/// Bases corrupted.
		/// </summary>
		BasesCorrupted,

		/// <summary>
		/// Message scanned.
		/// </summary>
		MessageProcessed
	}
}
