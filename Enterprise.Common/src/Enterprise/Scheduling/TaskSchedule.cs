using Enterprise.Common;
using Enterprise.Scheduling.DelayCalculators;

namespace Enterprise.Scheduling
{
    /// <summary>
    /// When a task runs: its delay calculator gives the time left to the next run.
    /// </summary>
    public class TaskSchedule
    {
        public TaskSchedule(IDelayCalculator delayCalculator, string taskId)
        {
            AdvancedGuard.CheckValuesNotNull(new { delayCalculator, taskId });

            DelayCalculator = delayCalculator;
            TaskId = taskId;
        }

        public IDelayCalculator DelayCalculator { get; private set; }

        public string TaskId { get; private set; }
    }
}
