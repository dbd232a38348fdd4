/*
 * Builds a RemoteWrapper from a service type, server name and an IProvider.
 */
using System;

namespace Enterprise.Common.Services
{
    public interface IRemoteWrapperFactory
    {
        RemoteWrapper CreateRemoteWrapper(Type serviceType, string serverName, IProvider remoteProvider);
    }
}
