/*
 * Exposes one scanned message with its scan result, stored content and original copy, plus a
 * settable filter action, backup flag and scanning time.
 */
using Enterprise.ObjectStore;
using InterceptorContext;

namespace BusinessRules.Scanning
{
	public interface IMessageScanContext<out TMessage, out TScanResult>
	{
		TMessage Message { get; }
		TScanResult ScanResult { get; }
		IStoreObject Content { get; }
		IStoreObject OriginalCopy { get; }

		FilterAction FilterAction { get; set; }

		bool WasBackuped { get; set; }

		System.TimeSpan ScanningTime { get; set; }
	}
}
