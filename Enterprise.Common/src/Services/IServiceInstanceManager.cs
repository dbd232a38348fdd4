/*
 * Invoke takes a Func<object, object> and returns an object, next to calls that establish or
 * invalidate a connection; ConnectionEstablished has no arguments while ConnectionLost carries an
 * Exception.
 */
using System;

using Enterprise.Common.Threading;

namespace Enterprise.Common.Services
{
	[Concurrent]
    public interface IServiceInstanceManager
    {
        object Invoke(Func<object, object> invokeAction);

        void EstablishConnection();

        void InvalidateConnection();

        event Action ConnectionEstablished;

        event Action<Exception> ConnectionLost;
    }
}
