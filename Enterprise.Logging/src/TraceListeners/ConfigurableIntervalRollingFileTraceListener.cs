/*
 * Builds the inner rolling file listener for the configurable base class. Fixed settings such as
 * path, naming and match patterns, extension, archiving and file count come from the static
 * LoggerConfiguration, while the size limits and roll condition come from the ILoggerSettings
 * passed in. Each time the base class receives new settings it calls ConstructTraceListener, which
 * yields a fresh IntervalRollingFileTraceListener sharing the same header, formatter, clock and
 * path provider.
 */
using System.Diagnostics;
using Enterprise.Common;
using Enterprise.Common.Threading;
using Enterprise.Common.Utilities;
using Enterprise.Configuration.Subsets.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;

namespace Enterprise.Logging.TraceListeners
{
    [Concurrent]
    public class ConfigurableIntervalRollingFileTraceListener : ConfigurableRollingFileTraceListenerBase
    {
        public ConfigurableIntervalRollingFileTraceListener(LoggerConfiguration staticConfiguration, ILogFormatter textLogFormatter, object logHeader,
            ICurrentTimeProvider currentTimeProvider, IPathInfoProvider pathInfoProvider)
            : base(staticConfiguration, textLogFormatter, logHeader, currentTimeProvider, pathInfoProvider)
        {
        }

        protected override TraceListener ConstructTraceListener(ILoggerSettings value)
        {
            return new IntervalRollingFileTraceListener(
                new IntervalFileRollingLoggerConfiguration
                    {
                        Autoflush = StaticConfiguration.Autoflush,
                        ArchiveEnabled = StaticConfiguration.ArchiveEnabled,
                        FileSizeLimitInKb = value.FileSizeLimitInMb*1024,
                        LogExtension = StaticConfiguration.LogExtension,
                        LogPath = StaticConfiguration.LogPath,
                        MatchPattern = StaticConfiguration.MatchPattern,
                        NamingPattern = StaticConfiguration.NamingPattern,
                        RollInterval = EnumMapper.ReverseMap<RollCondition, RollInterval>(value.RollCondition),
                        TotalFileCountLimit = StaticConfiguration.FileCountLimit,
                        TotalFileSizeLimitInMb = value.TotalFileSizeLimitInMb
                    }, LogHeader, TextLogFormatter, CurrentTimeProvider, PathInfoProvider);
        }
    }
}
