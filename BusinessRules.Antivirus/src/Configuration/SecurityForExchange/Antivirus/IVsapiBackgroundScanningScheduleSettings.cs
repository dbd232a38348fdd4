using Enterprise.Scheduling.Configuration;

namespace Configuration.SecurityForExchange.Antivirus
{
    /// <summary>
    /// When background scans run: Type picks which of the schedules applies.
    /// </summary>
    public interface IVsapiBackgroundScanningScheduleSettings
    {
        BackgroundScanningScheduleType Type { get; }

        IEveryDaySchedule EveryDaySchedule { get; }

        ISelectedDaysSchedule SelectedDaysSchedule { get; }

        IMonthlySchedule MonthlySchedule { get; }
    }
}
