/*
 * Extends IRemoteCallsMonitor with an operation that shuts down remote call handling.
 */
namespace Enterprise.Common.Remoting
{
    public interface IRemoteCallsManager : IRemoteCallsMonitor
    {
        void ShutdownRemoteCallsHandling();
    }
}
