/*
 * A runner that is invoked with the TaskStartReason behind each run.
 */
namespace Enterprise.Common.Scheduling.LocalTimedScheduling
{
	public interface ITaskRunner
	{
		void Run(TaskStartReason taskStartReason);
	}
}
