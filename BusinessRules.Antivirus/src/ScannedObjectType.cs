namespace BusinessRules.Antivirus
{
    /// <summary>
    /// Representation of type of infected object
    /// </summary>
    public enum ScannedObjectType
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown,

        /// <summary>
        /// Pre-detected threat
        /// </summary>
        Predetected,

        /// <summary>
        /// Infected object
        /// </summary>
        Infected,

        /// <summary>
        /// Suspected object
        /// </summary>
        Suspected,

        /// <summary>
        /// Legacy protected object
        /// </summary>
        Protected,

        /// <summary>
        /// Corrupted results
        /// </summary>
        Corrupted
    }

    /// <summary>
    /// Representation of action taken on the infected object
    /// </summary>
    public enum ScannedObjectAction
    {
        /// <summary>
        /// None, clean
        /// </summary>
        None = 0,

        /// <summary>
        /// Cleaned
        /// </summary>
        Cleaned,

        /// <summary>
        /// Deleted
        /// </summary>
        Deleted
    }   
}
