/*
 * Schedules an action to run after a delay and returns a cancelable job handle.
 */
using System;

namespace Enterprise.Common.Threading
{
	public interface IDelayedJobExecuter
	{
		ICancelableDelayedJob AddDelayedJob(TimeSpan delay, Action action);
	}
}
