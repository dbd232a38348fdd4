/*
 * Assembles a rolling file listener that rolls daily. One configuration object yields both the
 * listener configuration and the roller configuration. The base class gets a job executer that
 * runs queued jobs on the thread pool, handles their exceptions with the background task strategy
 * and runs every pending job when disposed.
 */
using Enterprise.Common;
using Enterprise.Common.Threading;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;

namespace Enterprise.Logging.TraceListeners
{
    public sealed class DailyRollingFileTraceListener : RollingFileTraceListenerBase
    {
        public DailyRollingFileTraceListener(FileRollingLoggerConfigurationBase configuration, object header, ILogFormatter formatter, ICurrentTimeProvider currentTimeProvider, IPathInfoProvider pathInfoProvider)
            : base(FileRollerHelpers.MakeRollingLoggerConfiguration(configuration), header, formatter, new ExceptionHandlingJobExecuter(new ThreadPooledJobExecuteQueue(JobExecuterCleanupBehaviour.ExecuteAllOnDispose), new BackgroundTaskJobExceptionHandlingStrategy()),
                   new DailyFileRoller(FileRollerHelpers.MakeFileRollerConfiguration<FileRollerConfigurationBase>(configuration), currentTimeProvider, pathInfoProvider))
        {
        }
    }
}
