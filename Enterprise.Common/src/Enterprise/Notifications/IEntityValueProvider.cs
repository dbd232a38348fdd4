namespace Enterprise.Notifications
{
    /// <summary>
    /// Gives the values of the named entities a notification template refers to.
    /// </summary>
    public interface IEntityValueProvider
    {
        /// <summary>
        /// False when the provider knows no entity of that name.
        /// </summary>
        bool TryGetValue(string name, out string value);
    }
}
