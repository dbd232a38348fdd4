/*
 * Enumerates what started a task, each value tagged with a localization key.
 */
using Enterprise.Common.Localizing;

namespace Enterprise.Common.Scheduling
{
	public enum TaskStartReason
	{
		/// <summary>
		/// This is the first member, so it is the zero and default value.
		/// </summary>
		[LocalizationId("Scheduling_UnknownTaskStartReason")]
		Unknown,
		[LocalizationId("Scheduling_ManualTaskStartReason")]
		Manual,
		[LocalizationId("Scheduling_ScheduledTaskStartReason")]
		Scheduled
	}
}
