/*
 * Listener-side settings produced by MakeRollingLoggerConfiguration: flushing, directory, file
 * match pattern, the archiving switch, and the total count and size limits.
 */
namespace Enterprise.Logging.TraceListeners
{
    public class RollingLoggerConfiguration
    {
        public bool Autoflush { get; set; }
        public string LogPath { get; set; }
        public string MatchPattern { get; set; }

        public bool ArchiveEnabled { get; set; }

        /// <summary>
        /// Measured in Megabytes
        /// </summary>
        public int TotalFileSizeLimitInMb { get; set; }

        public int TotalFileCountLimit { get; set; }
    }
}
