/*
 * An IProvider that can be asked to establish a connection and raises ConnectionLost and
 * ConnectionEstablished events.
 */
using System;

namespace Enterprise.Common.Services
{
    public interface IRemoteServiceProvider : IProvider
    {
        void EstablishConnection();

        event Action ConnectionLost;

        event Action ConnectionEstablished;
    }
}
