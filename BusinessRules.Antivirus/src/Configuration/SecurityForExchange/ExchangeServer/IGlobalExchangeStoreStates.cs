using System;
using System.Collections.Generic;

namespace Configuration.SecurityForExchange.ExchangeServer
{
    /// <summary>
    /// Whether VSAPI scanning is on, by store id.
    /// </summary>
    public interface IGlobalExchangeStoreStates
    {
        IDictionary<Guid, bool> StoreStates { get; }
    }
}
