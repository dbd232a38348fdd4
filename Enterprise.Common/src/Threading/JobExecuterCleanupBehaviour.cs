/*
 * Chooses whether pending jobs are dropped or all run when an executer is disposed.
 */
namespace Enterprise.Common.Threading
{
	public enum JobExecuterCleanupBehaviour
	{
		ForgetTasksOnDispose = 0,
		ExecuteAllOnDispose = 1
	}
}
