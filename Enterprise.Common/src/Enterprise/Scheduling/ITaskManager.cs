namespace Enterprise.Scheduling
{
    /// <summary>
    /// Runs registered tasks on their schedules.
    /// </summary>
    public interface ITaskManager
    {
        ITaskOperator GetTaskOperator(string taskId);
    }
}
