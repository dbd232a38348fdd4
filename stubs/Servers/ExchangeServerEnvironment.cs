// Stand-in for the Exchange server the rules run on: a single, not clustered server named after
// this machine.
using System;
using System.Net;
using Common;

namespace Stubs.Servers
{
    public sealed class ExchangeServerEnvironment : IExchangeServerEnvironment, IExchangeServerIdentityProvider
    {
        public string VirtualServerName
        {
            get { return Environment.MachineName; }
        }

        public string ClusterName
        {
            get { return string.Empty; }
        }

        public string ServerHostName
        {
            get { return Dns.GetHostName(); }
        }

        public string ServerIdentifier
        {
            get { return Environment.MachineName; }
        }
    }
}
