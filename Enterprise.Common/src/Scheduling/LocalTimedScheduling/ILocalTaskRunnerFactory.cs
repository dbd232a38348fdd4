/*
 * Maps a string task identifier to the ITaskRunner used for that task.
 */
namespace Enterprise.Common.Scheduling.LocalTimedScheduling
{
	public interface ILocalTaskRunnerFactory
	{
		ITaskRunner GetTaskRunner(string taskId);
	}
}
