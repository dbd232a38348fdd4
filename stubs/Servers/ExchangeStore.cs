// Stand-in for a store as Exchange reports it to the configuration service (the storage settings
// list these): a mailbox or public folder store known by its id.
using System;
using Enterprise.Configuration.ClientHolder.Helpers;

namespace Stubs.Servers
{
    public sealed class ExchangeStore : IExchangeStore
    {
        public ExchangeStore(Guid storeGuid, ExchangeStoreType storeType)
        {
            StoreGuid = storeGuid;
            StoreType = storeType;
        }

        public Guid StoreGuid { get; private set; }

        public ExchangeStoreType StoreType { get; private set; }
    }
}
