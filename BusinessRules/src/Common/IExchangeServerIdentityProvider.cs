namespace Common
{
    public interface IExchangeServerIdentityProvider
    {
        /// <summary>
        /// Identifies this Exchange server in the statistics rows.
        /// </summary>
        string ServerIdentifier { get; }
    }
}
