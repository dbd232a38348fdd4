/*
 * Two process life-cycle event values: ProcessStarted and ProcessExited.
 */
namespace Enterprise.Common.Services.ServiceProcessManagement
{
    public enum ProcessLifeCycleEvents
    {
        ProcessStarted,
        ProcessExited,
    }
}
