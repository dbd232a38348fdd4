/*
 * Returns an IRemoteServiceProvider for a given server name.
 */
namespace Enterprise.Common.Services
{
    public interface IRemoteServiceProviderFactory
    {
        IRemoteServiceProvider GetRemoteServiceProvider(string serverName);
    }
}
