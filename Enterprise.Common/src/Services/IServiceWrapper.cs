/*
 * Invoke takes a Func<object, object> and returns an object; OnConnectionLost and
 * OnConnectionRestored take no arguments, AquireRemoteTarget sits beside the parameterless
 * RemoteTargetAcquired event, and RemotingErrorOccured carries an Exception.
 */
using System;

using Enterprise.Common.Threading;

namespace Enterprise.Common.Services
{
	[Concurrent]
	public interface IServiceWrapper
	{
        event Action<Exception> RemotingErrorOccured;
        event Action RemoteTargetAcquired;
        object Invoke(Func<object, object> invokeAction);
        void OnConnectionLost();
        void OnConnectionRestored();
        void AquireRemoteTarget();
	}
}
