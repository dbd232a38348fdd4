/*
 * User-facing settings for a rolling file logger. FileRollerHelpers copies the naming and size
 * fields to the roller, and the flushing, matching, archiving and limit fields to the listener.
 */
namespace Enterprise.Logging.TraceListeners
{
    public class FileRollingLoggerConfigurationBase
    {
        public bool Autoflush { get; set; }
        public string NamingPattern { get; set; }
        public string MatchPattern { get; set; }
        public string LogExtension { get; set; }
        public string LogPath { get; set; }
        public int FileSizeLimitInKb { get; set; }

        public bool ArchiveEnabled { get; set; }

        /// <summary>
        /// Measured in Megabytes
        /// </summary>
        public int TotalFileSizeLimitInMb { get; set; }

        public int TotalFileCountLimit { get; set; }
    }
}
