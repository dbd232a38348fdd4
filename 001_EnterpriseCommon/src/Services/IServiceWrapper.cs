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
        /// <summary>
        /// Renaming AquireRemoteTarget would break every implementer and caller of this interface.
        /// </summary>
        void AquireRemoteTarget();
	}
}
