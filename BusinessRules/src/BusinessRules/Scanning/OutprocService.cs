/*
 * Hosts a service process. It builds a container and lets the caller register providers and eager
 * objects. Then it marks registration complete, signals that the process is initialized and blocks
 * the calling thread, keeping the container alive. Any failure is written to the startup emergency
 * logger and rethrown.
 */
using System;
using System.Threading;
using Enterprise.Common;
using Enterprise.Common.Logging;
using Enterprise.Common.Services.ServiceProcessManagement;
using Enterprise.LiteContainer;
using Enterprise.LiteContainer.EagerInitialization;

namespace BusinessRules.Scanning
{
    public static class OutprocService
    {
        public static void Run(Action<ILiteContainer, IEagerObjectsInitializer> createContainer)
        {
            AdvancedGuard.CheckValuesNotNull(new {createContainer});

            using (var startupEmergencyLogger = new StartupEmergencyLogger("Kernel", "Application", "KSCM8"))
            {
                try
                {
                    using (var container = new XmlOverridableLiteContainer(new LiteIocContainer(startupEmergencyLogger),
                                                                           startupEmergencyLogger))
                    {
                        var eagerObjectsInitializer = new EagerObjectsInitializer(container);
                        createContainer(container, eagerObjectsInitializer);
                        // Registration is closed only after the caller's callback returns, and the
                        // initialized signal comes after that.
                        container.OnProvidersRegistrationIsComplete();
                        new ConsoleProcessInitializtionManager().NotifyThatProcessIsInitialized();
                        // Int32.MaxValue milliseconds is about 24.8 days; when the sleep ends, the
                        // container is disposed.
                        Thread.Sleep(Int32.MaxValue);
                    }
                }
                catch (Exception ex)
                {
                    startupEmergencyLogger.WriteError(ex);
                    // throw; rethrows with the original stack trace after the error is logged.
                    throw;
                }
            }
        }
    }
}
