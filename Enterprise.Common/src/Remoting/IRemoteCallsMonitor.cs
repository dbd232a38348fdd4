/*
 * A monitor that hands out a new IRemoteCall handle each time a call is registered.
 */
namespace Enterprise.Common.Remoting
{
	public interface IRemoteCallsMonitor
	{
		IRemoteCall RegisterRemoteCall();
	}
}
