/*
 * A disposable handle for one remote call, with a parameterless method to mark it finished.
 */
using System;

namespace Enterprise.Common.Remoting
{
	public interface IRemoteCall : IDisposable
	{
		void RemoteCallFinished();
	}
}
