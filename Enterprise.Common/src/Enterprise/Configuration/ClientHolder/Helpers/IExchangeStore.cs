using System;

namespace Enterprise.Configuration.ClientHolder.Helpers
{
    /// <summary>
    /// A mailbox or public folder store of the Exchange server.
    /// </summary>
    public interface IExchangeStore
    {
        Guid StoreGuid { get; }
        ExchangeStoreType StoreType { get; }
    }
}
