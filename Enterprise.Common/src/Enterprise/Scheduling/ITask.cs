using Enterprise.Common.Scheduling;

namespace Enterprise.Scheduling
{
    /// <summary>
    /// Work the task manager runs; Execute may block until the work ends or TryAbort is called.
    /// </summary>
    public interface ITask
    {
        void Execute(TaskStartReason taskStartReason);

        void TryAbort();
    }
}
