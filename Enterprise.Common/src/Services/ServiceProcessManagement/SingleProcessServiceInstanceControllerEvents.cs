/*
 * Single event value, ServiceProvidersPoolWasReset, for the single-process service instance
 * controller.
 */
namespace Enterprise.Common.Services.ServiceProcessManagement
{
    public enum SingleProcessServiceInstanceControllerEvents
    {
        ServiceProvidersPoolWasReset,
    }
}
