/*
 * Wires background VSAPI scanning and store protection together once, at construction. Each
 * settings subset is loaded right away and loaded again on every update event of its type. The
 * loaded values go into the scanning task, the schedule provider, the age limit updater and the
 * bases-version watcher. Only then does the task manager get the task under a fixed id, along with
 * the schedule provider. The store synchronizers, the protection switcher and the start-up
 * executor are built here but not kept in fields. Dispose releases the task manager first and the
 * scanning task after it.
 */
using System;
using BusinessRules.Antivirus.BackgroundScanning;
using BusinessRules.Antivirus.Stores;
using ClusterAwareness.Interfaces;
using Common.Registry;
using Configuration.SecurityForExchange.Antivirus;
using Configuration.SecurityForExchange.ExchangeServer;
using Enterprise.Common;
using Enterprise.Common.Threading;
using Enterprise.Configuration.ClientHolder.Interfaces;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Configuration.UpdateNotifications;
using Enterprise.Scheduling;

namespace BusinessRules.Antivirus
{
    /// <summary>
    /// The start of background scanning and store protection: the scheduler runs the background
    /// scanning task on the schedule of the settings; the age limit, the VSAPI flags, the store list
    /// and the store switches follow the configuration manager, and a new bases version reloads VSAPI.
    /// Each settings subset is handed over at once and again on each of its updates.
    /// </summary>
    public sealed class BackgroundScanningAndStoresProtection : IDisposable
    {
        /// <summary>
        /// One id names the task at registration, in the schedule provider and in the start-up
        /// executor; all three uses must carry the same string for the schedule and the start-up
        /// run to reach the registered task.
        /// </summary>
        public const string BackgroundScanningTaskId = "BackgroundScanning";

        private readonly TaskManager _taskManager;
        private readonly BackgroundScanningTask _backgroundScanningTask;

        public BackgroundScanningAndStoresProtection(IConfigurationManager configurationManager,
                                                     ISubsetUpdatedEventSource subsetUpdatedEventSource,
                                                     IExchangeServerContext exchangeServerContext,
                                                     IDelayedJobExecuter delayedJobExecuter,
                                                     ICurrentTimeProvider currentTimeProvider,
                                                     TimeSpan storesResynchronizationInterval)
        {
            // storesResynchronizationInterval is a TimeSpan value that can never be null, so it is
            // left out of the check.
            AdvancedGuard.CheckValuesNotNull(new { configurationManager, subsetUpdatedEventSource, exchangeServerContext, delayedJobExecuter, currentTimeProvider });

            _backgroundScanningTask = new BackgroundScanningTask(currentTimeProvider) { VsapiReloader = new VsapiReloader() };
            var scheduleProvider = new ScheduleProvider { SchedulerTaskId = BackgroundScanningTaskId };
            var ageLimitUpdater = new AgeLimitUpdater(currentTimeProvider);
            var vsapiReloaderWhenBasesVersionChanged = new VsapiReloaderWhenBasesVersionChanged();

            // feed runs the handler once now, so each consumer holds settings before the task
            // manager is built, then subscribes it so each update of that subset type repeats the
            // same assignment; without the first call a consumer would stay unset until its subset
            // first changes.
            Action<Type, Action> feed = (subsetType, handler) =>
                {
                    handler();
                    subsetUpdatedEventSource.SubscribeToSubsetUpdatedEvent(subsetType, handler);
                };
            feed(typeof(IVsapiScanningSettings), () =>
                 _backgroundScanningTask.VsapiBackgroundScanningSettings = configurationManager.Load<IVsapiScanningSettings>());
            // A single load is assigned to both the age limit updater and the task, so after each
            // update they hold the same settings object.
            feed(typeof(IVsapiBackgroundScanningLowerAgeLimitSettings), () =>
                 ageLimitUpdater.AgeLimitSettings = _backgroundScanningTask.VsapiBackgroundScanningLowerAgeLimitSettings =
                     configurationManager.Load<IVsapiBackgroundScanningLowerAgeLimitSettings>());
            feed(typeof(IVsapiBackgroundScanningScheduleSettings), () =>
                 scheduleProvider.ScheduleSettings = configurationManager.Load<IVsapiBackgroundScanningScheduleSettings>());
            feed(typeof(IVsapiVersionSettings), () =>
                 vsapiReloaderWhenBasesVersionChanged.VsapiVersionSettings = configurationManager.Load<IVsapiVersionSettings>());

            // Built only after all feeds above, so the task and schedule provider already carry
            // settings when the task is registered and the schedule added.
            _taskManager = new TaskManager(currentTimeProvider);
            _taskManager.RegisterTask(BackgroundScanningTaskId, _backgroundScanningTask);
            _taskManager.AddScheduleProvider(scheduleProvider);

            // Unlike the feeds, this synchronizer is handed the event source itself rather than
            // being driven by a handler here.
            new ScanningRegistrySettingsSynchronizer(subsetUpdatedEventSource, configurationManager);
            // On start and on each storage subset update, a new ExchangeStoresSynchronizer is
            // constructed from the configuration manager; no instance is kept between updates.
            feed(typeof(IStoragesSubset), () => new ExchangeStoresSynchronizer(configurationManager));
            // The delayed job executer and the resynchronization interval are only passed through
            // to this switcher by this class.
            new ExchangeStoresProtectionSwitcher(subsetUpdatedEventSource, configurationManager, exchangeServerContext,
                                                 delayedJobExecuter, storesResynchronizationInterval);
            // Constructed last, with the same task id, after the task has been registered with the
            // manager.
            new OnApplicationStartScanningTaskExecutor(_taskManager, BackgroundScanningTaskId);
        }

        public ITaskManager TaskManager
        {
            get { return _taskManager; }
        }

        /// <summary>
        /// Aborts a running background scan and waits until it has cleared its flag.
        /// </summary>
        public void Dispose()
        {
            // The manager that schedules the task is released first, and the task itself only
            // after.
            _taskManager.Dispose();
            _backgroundScanningTask.Dispose();
        }
    }
}
