namespace Enterprise.Configuration.UpdateNotifications
{
    /// <summary>
    /// Tells another process that the subset of the named type was updated.
    /// </summary>
    public interface IRemoteSubsetUpdatedEventRaiser
    {
        void RaiseSubsetUpdatedEvent(string subsetType);
    }
}
