/*
 * Exposes the Exchange server name that a server context reports.
 */
namespace ClusterAwareness.Interfaces
{
    public interface IExchangeServerInfo
    {
        string ExchangeServerName { get; }
    }
}
