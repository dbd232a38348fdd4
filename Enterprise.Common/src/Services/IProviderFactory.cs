/*
 * Returns an IProvider for a given server name.
 */
namespace Enterprise.Common.Services
{
    public interface IProviderFactory
    {
        IProvider GetProvider(string serverName);
    }
}
