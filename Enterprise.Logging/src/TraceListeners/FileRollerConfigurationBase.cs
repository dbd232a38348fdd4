/*
 * Settings a file roller needs to name and size log files, filled from the logger configuration by
 * FileRollerHelpers.MakeFileRollerConfiguration.
 */
namespace Enterprise.Logging.TraceListeners
{
    public class FileRollerConfigurationBase
    {
        public int FileSizeLimitInKb { get; set; }
        public string LogPath { get; set; }
        public string NamingPattern { get; set; }
        public string LogExtension { get; set; }
    }
}
