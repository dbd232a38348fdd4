namespace Configuration.SecurityForExchange.Antivirus
{
    public interface IFileMask
    {
        /// <summary>
        /// A wildcard mask of file names, such as "*.exe".
        /// </summary>
        string Item { get; }
    }
}
