namespace Common
{
    /// <summary>
    /// Names of the Exchange server the rules run on.
    /// </summary>
    public interface IExchangeServerEnvironment
    {
        string VirtualServerName { get; }
        string ClusterName { get; }
        string ServerHostName { get; }
    }
}
