namespace Enterprise.Configuration.Subsets.Updates
{
    /// <summary>
    /// The version of the bases the VSAPI scanner works with.
    /// </summary>
    public interface IVsapiVersionSettings
    {
        string Version { get; }
    }
}
