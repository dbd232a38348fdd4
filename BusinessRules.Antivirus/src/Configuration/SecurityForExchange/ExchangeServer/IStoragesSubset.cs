using System.Collections.Generic;
using Enterprise.Configuration.ClientHolder.Helpers;

namespace Configuration.SecurityForExchange.ExchangeServer
{
    /// <summary>
    /// The stores of the Exchange server.
    /// </summary>
    public interface IStoragesSubset
    {
        IEnumerable<IExchangeStore> Stores { get; }
    }
}
