/*
 * Picks which schedule settings start background scans, or Disabled.
 */
namespace Configuration.SecurityForExchange.Antivirus
{
    public enum BackgroundScanningScheduleType
    {
        Disabled,
        EveryDay,
        SelectedDays,
        Monthly
    }
}
