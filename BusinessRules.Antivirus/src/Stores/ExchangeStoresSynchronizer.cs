/*
 * On construction, loads the global store states and the storage list, brings the store-states
 * list in line with the storages, and saves it; the type has no other members.
 */
using Configuration.SecurityForExchange.ExchangeServer;
using Enterprise.Common;
using Enterprise.Configuration.ClientHolder.Interfaces;

namespace BusinessRules.Antivirus.Stores
{
    public class ExchangeStoresSynchronizer
    {
        public ExchangeStoresSynchronizer(IConfigurationManager configurationManager)
        {
            AdvancedGuard.CheckValuesNotNull(configurationManager);

            var globalStoreStates = configurationManager.Load<IGlobalExchangeStoreStates>();
            var storageSettings = configurationManager.Load<IStoragesSubset>();
            
            // Updates the loaded globalStoreStates object, which is then saved as it stands.
            GlobalExchangeStoreStatesHelper.SynchronizeStoresList(globalStoreStates, storageSettings);
            configurationManager.Save(globalStoreStates);
        }
    }
}
