/*
 * Names the two connection state changes that a remote provider can report.
 */
namespace Enterprise.Common.Services
{
	public enum RemoteProviderEvent
	{
		ConnectionLost,
		ConnectionEstablished
	}
}
