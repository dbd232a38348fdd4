namespace Enterprise.Configuration.Subsets.Logging
{
    /// <summary>
    /// The fixed settings of a rolling file log.
    /// </summary>
    public class LoggerConfiguration
    {
        public bool Autoflush { get; set; }
        public bool ArchiveEnabled { get; set; }
        public string LogPath { get; set; }
        public string LogExtension { get; set; }
        public string NamingPattern { get; set; }
        public string MatchPattern { get; set; }
        public int FileCountLimit { get; set; }
    }
}
