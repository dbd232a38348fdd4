namespace Enterprise.Configuration.ClientHolder.Interfaces
{
    /// <summary>
    /// Reads and writes configuration subsets, each known by its interface type.
    /// </summary>
    public interface IConfigurationManager
    {
        TSubset Load<TSubset>();

        /// <summary>
        /// Saves a subset loaded before; those subscribed to its updates are told.
        /// </summary>
        void Save(object subset);
    }
}
