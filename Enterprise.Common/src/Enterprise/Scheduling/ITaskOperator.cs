using Enterprise.Common.Scheduling;

namespace Enterprise.Scheduling
{
    /// <summary>
    /// Controls one registered task.
    /// </summary>
    public interface ITaskOperator
    {
        /// <summary>
        /// Starts the task at once, outside its schedule.
        /// </summary>
        void Run(TaskStartReason taskStartReason);
    }
}
