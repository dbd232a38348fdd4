/*
 * Keeps the per-store virus-scan-enabled registry values in line with the global store-states
 * configuration. A pass runs when that configuration subset is updated and also on a
 * self-rescheduling delayed job. Each pass loads the storage list and the global states and writes
 * each store's value. If any value changed, it signals a VSAPI reload.
 */
using System;
using Configuration.SecurityForExchange.Notifications;
using Enterprise.Common;
using Enterprise.Common.Threading;
using Enterprise.Configuration.ClientHolder;
using Configuration.SecurityForExchange.ExchangeServer;
using Enterprise.Configuration.ClientHolder.Interfaces;
using Enterprise.Configuration.UpdateNotifications;
using Enterprise.ObjectStore;
using Enterprise.Scanning.Antivirus;
using ClusterAwareness.Interfaces;
using Common.Registry;

namespace BusinessRules.Antivirus.Stores
{
    public class ExchangeStoresProtectionSwitcher
    {
        private readonly ISubsetUpdatedEventSource _subsetUpdatedEventSource;
        private readonly IConfigurationManager _configurationManager;
        private readonly IExchangeServerContext _exchangeServerContext;
        private readonly IDelayedJobExecuter _delayedJobExecuter;
        /// <summary>
        /// The delay before each repeat pass; it is handed to AddDelayedJob unchanged and is not
        /// validated.
        /// </summary>
        private readonly TimeSpan _resynchronizationInterval;

        public ExchangeStoresProtectionSwitcher(
            ISubsetUpdatedEventSource subsetUpdatedEventSource,
            IConfigurationManager configurationManager,
            IExchangeServerContext exchangeServerContext,
            IDelayedJobExecuter delayedJobExecuter,
            TimeSpan resynchronizationInterval)
        {
            AdvancedGuard.CheckValuesNotNull(subsetUpdatedEventSource, configurationManager, exchangeServerContext, delayedJobExecuter);

            _subsetUpdatedEventSource = subsetUpdatedEventSource;
            _configurationManager = configurationManager;
            _exchangeServerContext = exchangeServerContext;
            _delayedJobExecuter = delayedJobExecuter;

            _resynchronizationInterval = resynchronizationInterval;

            // Triggers a pass on each configuration update, separately from the timed loop.
            _subsetUpdatedEventSource.SubscribeToSubsetUpdatedEvent<IGlobalExchangeStoreStates>(PropagateExchangeStoreStates);

            // Runs the first sync inside the constructor, so a failure here stops construction; the
            // timed resynchronization is scheduled all the same.
            PropagateExchangeStoreStatesAndScheduleSelfCall();
        }

        private void PropagateExchangeStoreStatesAndScheduleSelfCall()
        {
            try
            {
                PropagateExchangeStoreStates();
            }
            finally
            {
                // Reschedules after the sync, even a failed one, so an exception does not stop the
                // repeating loop.
                _delayedJobExecuter.AddDelayedJob(_resynchronizationInterval, PropagateExchangeStoreStatesAndScheduleSelfCall);
            }
        }

        private void PropagateExchangeStoreStates()
        {
            var storageSettings = _configurationManager.Load<IStoragesSubset>();
            var globalStoreStates = _configurationManager.Load<IGlobalExchangeStoreStates>();
            // Records whether any store's registry value changed during this pass.
            var registrySetNewValue = false;

            foreach (var storage in storageSettings.Stores)
            {
                // Called for every store, even after a change is found, so every store's value
                // gets written.
                var valueChanged = TrySetVirusScanEnabledValueForStore(storage, globalStoreStates);
                // Once true it stays true, which works like a logical OR. Per-store results false,
                // true, false give true.
                registrySetNewValue = registrySetNewValue ? registrySetNewValue : valueChanged;
            }

            if (registrySetNewValue)
            {
                // Signalled once per pass, however many stores changed.
                new VsapiReloader().SignalReloadNeeded();
            }
        }

        private bool TrySetVirusScanEnabledValueForStore(Enterprise.Configuration.ClientHolder.Helpers.IExchangeStore storage, IGlobalExchangeStoreStates globalStoreStates)
        {
            // Works out from the global states whether scanning should be on for this store.
            var enabled = GlobalExchangeStoreStatesHelper.IsScanningEnabledForStore(globalStoreStates, storage);

            // The value is keyed by store GUID, store type and server name. The returned flag is
            // treated above as "value changed".
            return ExchangeStoreRegistryUtils.TrySetVirusScanEnabledValue(storage.StoreGuid, storage.StoreType, _exchangeServerContext.Info.ExchangeServerName, enabled);
        }
    }
}
