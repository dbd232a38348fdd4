/*
 * Lists the minute, hour and day period units, each tagged with a localization key for display.
 */
using Enterprise.Common.Localizing;

namespace Enterprise.Common.Scheduling
{
	public enum PeriodType
	{
		[LocalizationId("Update_IntervalMinute")]
		Minute,
		[LocalizationId("Update_IntervalHour")]
		Hour,
		[LocalizationId("Update_IntervalDay")]
		Day
	}
}
