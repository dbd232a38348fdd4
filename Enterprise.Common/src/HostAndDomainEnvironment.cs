using System;
using System.Net;
using System.Net.NetworkInformation;

namespace Enterprise.Common
{
    public static class HostAndDomainEnvironment
    {
        public static string FullMachineName
        {
            get
            {
                var globalProperties = IPGlobalProperties.GetIPGlobalProperties();
                var hostname = Dns.GetHostName();
                var computerDomainName = globalProperties.DomainName;
                // Host "pc01" and domain "corp.local" give "pc01.corp.local"; with an empty domain,
                // or a host name that already ends in the domain, the host name is kept as it is.
                return string.IsNullOrEmpty(computerDomainName) || hostname.EndsWith("." + computerDomainName, StringComparison.OrdinalIgnoreCase)
                                       ? hostname
                                       : hostname + "." + computerDomainName;
            }

        }
    }
}
