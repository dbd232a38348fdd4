/*
 * Rebuilds the background-scanning schedule whenever new settings are assigned. Old schedules are
 * cleared, and at most one new schedule is added for SchedulerTaskId. Its delay calculator is
 * built from the sub-settings that match the chosen type, and listeners are then told through
 * RaiseUpdated.
 */
using Configuration.SecurityForExchange.Antivirus;
using Enterprise.Scheduling;
using Enterprise.Scheduling.Configuration;
using Enterprise.Scheduling.DelayCalculators;

namespace BusinessRules.Antivirus.BackgroundScanning
{
    public class ScheduleProvider : ScheduleProviderBase
    {
        public string SchedulerTaskId { get; set; }

        public IVsapiBackgroundScanningScheduleSettings ScheduleSettings
        {
            set
            {
                ClearTaskSchedules();
                AddNewSchedule(value);

                RaiseUpdated();
            }
        }

        private void AddNewSchedule(IVsapiBackgroundScanningScheduleSettings schedule)
        {
            // A disabled schedule still leaves the old ones cleared and Updated raised, so the
            // task simply stops being scheduled.
            if (schedule.Type == BackgroundScanningScheduleType.Disabled)
            {
                return;
            }

            IDelayCalculator calculator;
            switch (schedule.Type)
            {
                case BackgroundScanningScheduleType.EveryDay:
                    calculator = CreateDelayCalculator(schedule.EveryDaySchedule);
                    break;

                case BackgroundScanningScheduleType.SelectedDays:
                    calculator = CreateDelayCalculator(schedule.SelectedDaysSchedule);
                    break;

                case BackgroundScanningScheduleType.Monthly:
                    calculator = CreateDelayCalculator(schedule.MonthlySchedule);
                    break;

                default:
                    // Thrown after ClearTaskSchedules has run, so an unknown type leaves no
                    // schedule and RaiseUpdated is not reached.
                    throw new System.NotSupportedException("not supported schedule type");
            }

            AddTaskSchedules(new TaskSchedule(calculator, SchedulerTaskId));
        }
    }
}
