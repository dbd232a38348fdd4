using System.Linq;
using Enterprise.Common;
using Enterprise.Configuration.ClientHolder.Helpers;

namespace Configuration.SecurityForExchange.ExchangeServer
{
    public static class GlobalExchangeStoreStatesHelper
    {
        /// <summary>
        /// A store the states do not list yet is scanned.
        /// </summary>
        public static bool IsScanningEnabledForStore(IGlobalExchangeStoreStates globalStoreStates, IExchangeStore store)
        {
            AdvancedGuard.CheckValuesNotNull(new { globalStoreStates, store });

            bool enabled;
            return !globalStoreStates.StoreStates.TryGetValue(store.StoreGuid, out enabled) || enabled;
        }

        /// <summary>
        /// Makes the states list the stores of the storage settings: a new store is added as
        /// scanned, a store gone is removed, the others keep their state.
        /// </summary>
        public static void SynchronizeStoresList(IGlobalExchangeStoreStates globalStoreStates, IStoragesSubset storagesSubset)
        {
            AdvancedGuard.CheckValuesNotNull(new { globalStoreStates, storagesSubset });

            var storeGuids = storagesSubset.Stores.Select(store => store.StoreGuid).Distinct().ToList();
            foreach (var goneStore in globalStoreStates.StoreStates.Keys.Except(storeGuids).ToList())
            {
                globalStoreStates.StoreStates.Remove(goneStore);
            }
            foreach (var newStore in storeGuids.Where(guid => !globalStoreStates.StoreStates.ContainsKey(guid)))
            {
                globalStoreStates.StoreStates.Add(newStore, true);
            }
        }
    }
}
