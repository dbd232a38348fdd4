using System;

namespace BusinessRules.Scanning
{
	/// <summary>
	/// Gives an oportunity to get the recorded events
	/// </summary>
	public interface IProcessorEvents<out TEventType>
	{
		/// <summary>
		/// Raised with the recorded event data after a message is scanned.
		/// </summary>
		event Action<TEventType> MessageScanned;
	}
}
