/*
 * Gets an IWcfDisposableServiceProvider for a given Process object passed in by the caller.
 */
using System.Diagnostics;

using Enterprise.Common.Services.Wcf;

namespace Enterprise.Common.Services.ServiceProcessManagement
{
    public interface IServiceProviderFromProcess
    {
        IWcfDisposableServiceProvider GetProviderFromProcess(Process process);
    }
}
