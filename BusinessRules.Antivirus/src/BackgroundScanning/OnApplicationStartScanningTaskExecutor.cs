/*
 * At construction, starts the background-scanning task at once as a scheduled run when the
 * registry flag shows scanning still marked active.
 */
using Enterprise.Common.Scheduling;
using Enterprise.Scheduling;

namespace BusinessRules.Antivirus.BackgroundScanning
{
    public class OnApplicationStartScanningTaskExecutor
    {
        public OnApplicationStartScanningTaskExecutor(ITaskManager taskManager, string backgroundScanningTaskId)
        {
            if (BackgroundScanningRegistryUtils.IsBackgroundScanningActive())
            {
                taskManager.GetTaskOperator(backgroundScanningTaskId).Run(TaskStartReason.Scheduled);
            }
        }
    }
}
