namespace Enterprise.Notifications.Providers
{
    /// <summary>
    /// The end of a chain of providers: it knows no entity.
    /// </summary>
    public sealed class DefaultEntitiesProvider : IEntityValueProvider
    {
        public bool TryGetValue(string name, out string value)
        {
            value = null;
            return false;
        }
    }
}
