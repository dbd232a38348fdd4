namespace ClusterAwareness.Interfaces
{
    /// <summary>
    /// The Exchange server this process works for (on a cluster, the virtual server).
    /// </summary>
    public interface IExchangeServerContext
    {
        IExchangeServerInfo Info { get; }
    }
}
