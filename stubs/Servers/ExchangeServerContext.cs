// Stand-in for the cluster-aware Exchange server context: it names the Exchange server this process
// works for (the name the host gives) instead of asking Exchange and the cluster service.
using ClusterAwareness.Interfaces;
using Enterprise.Common;

namespace Stubs.Servers
{
    public sealed class ExchangeServerContext : IExchangeServerContext, IExchangeServerInfo
    {
        public ExchangeServerContext(string exchangeServerName)
        {
            Guard.CheckNotEmpty(exchangeServerName, "exchangeServerName");

            ExchangeServerName = exchangeServerName;
        }

        public IExchangeServerInfo Info
        {
            get { return this; }
        }

        public string ExchangeServerName { get; private set; }
    }
}
