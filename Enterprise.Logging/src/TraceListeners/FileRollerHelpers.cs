/*
 * Splits a file-rolling logger configuration into the roller's settings and the listener's
 * settings, and opens the next free log file. TryOpen tries names in sequence and skips any name
 * already taken by a log or by its .zip archive. It returns a writer on the first file it can
 * create.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Enterprise.Common;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;

namespace Enterprise.Logging.TraceListeners
{
    public static class FileRollerHelpers
    {
        public static FileRollerConfiguration MakeFileRollerConfiguration(this IntervalFileRollingLoggerConfiguration configuration)
        {
            AdvancedGuard.CheckValuesNotNull(new { configuration });

            // The generic overload copies the shared base fields; only RollInterval is added here.
            var rollerConfiguration = MakeFileRollerConfiguration<FileRollerConfiguration>(configuration);
            rollerConfiguration.RollInterval = configuration.RollInterval;
            return rollerConfiguration;
        }

        public static T MakeFileRollerConfiguration<T>(this FileRollingLoggerConfigurationBase configuration) where T : FileRollerConfigurationBase, new()
        {
            AdvancedGuard.CheckValuesNotNull(new { configuration });

            return new T
            {
                LogPath = configuration.LogPath,
                NamingPattern = configuration.NamingPattern,
                LogExtension = configuration.LogExtension,
                FileSizeLimitInKb = configuration.FileSizeLimitInKb,
            };
        }

        /// <summary>
        /// Takes the listener-side settings: flushing, the scan pattern for existing files,
        /// archiving, and the total count and size limits.
        /// </summary>
        public static RollingLoggerConfiguration MakeRollingLoggerConfiguration(this FileRollingLoggerConfigurationBase configuration)
        {
            AdvancedGuard.CheckValuesNotNull(new { configuration });

            return new RollingLoggerConfiguration
            {
                Autoflush = configuration.Autoflush,
                LogPath = configuration.LogPath,
                MatchPattern = configuration.MatchPattern,
                ArchiveEnabled = configuration.ArchiveEnabled,
                TotalFileSizeLimitInMb = configuration.TotalFileSizeLimitInMb,
                TotalFileCountLimit = configuration.TotalFileCountLimit,
            };
        }

        public static RollingFlatFileTraceListener.TallyKeepingFileStreamWriter TryOpen(string directory, string namingPattern, string extension, DateTime timestamp, Encoding encoding)
        {
            // Starts at -1 so that the first pass uses sequence 0, the name without a suffix.
            var sequenceNumber = -1;
            var retries = 0;
            const int maxAttempts = 10;

            do
            {
                ++sequenceNumber;
                var fileName = Path.Combine(directory,
                                            FormFilename((namingPattern + @"{1}" + extension), timestamp,
                                                         sequenceNumber));
                // Existing names, and names already archived as .zip, are skipped without counting
                // a retry. Only failed creations use up the ten attempts.
                if (File.Exists(fileName))
                {
                    continue;
                }

                if (File.Exists(fileName + ".zip"))
                {
                    continue;
                }

                try
                {
                    // CreateNew fails if another writer created the same name after the checks
                    // above. FileShare.Read lets others read the log while it is open.
                    var fileStream = File.Open(fileName, FileMode.CreateNew, FileAccess.Write, FileShare.Read);
                    return new RollingFlatFileTraceListener.TallyKeepingFileStreamWriter(fileStream, encoding);
                }
                catch (Exception)
                {
                    ++retries;
                }
            } while (retries < maxAttempts);

            // Reached after ten failed creations; the caller then receives null.
            return null;
        }

        /// <summary>
        /// The pattern is a composite format string in which {0} is the timestamp and {1} the
        /// sequence suffix. Example: pattern 'trace' with extension '.log' gives 'trace.log' for
        /// sequence 0 and 'trace[2].log' for sequence 2. Environment-variable tokens are replaced
        /// afterwards.
        /// </summary>
        private static string FormFilename(string namingPattern, DateTime timestamp, int sequenceNumber)
        {
            return EnvironmentHelper.ReplaceEnvironmentVariables(
                string.Format(
                    CultureInfo.InvariantCulture,
                    namingPattern,
                    timestamp,
                    sequenceNumber == 0 ? string.Empty : "[" + sequenceNumber + "]"));
        }
    }
}
