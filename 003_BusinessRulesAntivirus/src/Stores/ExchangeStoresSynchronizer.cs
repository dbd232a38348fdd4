using Configuration.SecurityForExchange.ExchangeServer;
using Enterprise.Common;
using Enterprise.Configuration.ClientHolder.Interfaces;

namespace BusinessRules.Antivirus.Stores
{
    public class ExchangeStoresSynchronizer
    {
        public ExchangeStoresSynchronizer(IConfigurationManager configurationManager)
        {
            // Runs its whole job in the constructor: brings the store list in the global states up
            // to date with the storage settings, then saves it.
            AdvancedGuard.CheckValuesNotNull(configurationManager);

            // The variable names are swapped: storageSettings holds the global store states, and
            // that object is the one saved.
            var storageSettings = configurationManager.Load<IGlobalExchangeStoreStates>();
            var globalstoreState = configurationManager.Load<IStoragesSubset>();
            
            GlobalExchangeStoreStatesHelper.SynchronizeStoresList(storageSettings, globalstoreState);
            configurationManager.Save(storageSettings);
        }
    }
}
