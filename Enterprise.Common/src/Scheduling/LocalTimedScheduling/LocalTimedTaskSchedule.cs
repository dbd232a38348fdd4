/*
 * An empty class with no fields, methods or behaviour of its own.
 */
namespace Enterprise.Common.Scheduling.LocalTimedScheduling
{
    public class LocalTimedTaskSchedule
    {
    }
}
