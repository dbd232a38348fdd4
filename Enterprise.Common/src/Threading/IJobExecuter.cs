using System;

namespace Enterprise.Common.Threading
{
	/// <summary>
	/// Use this interface when a class wants to execute some code in a different thread and be able to shut it
	/// down and wait for the threads/tasks to finish using the Dispose method.
	/// We don't use this interface for classes that need to have a set of methods that can be executed. For
	/// those classes we should have an abstract class that the descendants extend.
	/// </summary>
	[Concurrent]
	public interface IJobExecuter : IDisposable
	{
		/// <summary>
		/// Add the task to the queue of jobs to execute.
		/// </summary>
		void Add(Job job);
	}
}
