using System;

namespace Enterprise.Common.Threading
{
	public interface ISynchronizationContext : IDisposable
	{
		/// <summary>
		/// Send runs the action and waits, unlike Post.
		/// </summary>
		void Send(Action action);
		/// <summary>
		/// Schedules an action and returns immediately
		/// </summary>
		void Post(Action action);
	}
}
