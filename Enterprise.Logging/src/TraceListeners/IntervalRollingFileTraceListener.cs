/*
 * Rolling file trace listener whose first constructor wires everything from one interval
 * configuration. It builds the listener settings, an exception-handling job executer on a
 * thread-pooled queue, and an IntervalFileRoller. The second constructor takes each part
 * ready-made and passes them to the base class.
 */
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;
using Enterprise.Common;
using Enterprise.Common.Threading;
using Enterprise.Common.Utilities;

namespace Enterprise.Logging.TraceListeners
{
    public sealed class IntervalRollingFileTraceListener : RollingFileTraceListenerBase
    {
        public IntervalRollingFileTraceListener(
            IntervalFileRollingLoggerConfiguration configuration,
            object header,
            ILogFormatter formatter,
            ICurrentTimeProvider currentTimeProvider,
            IPathInfoProvider pathInfoProvider
            )
            : this(
                configuration.MakeRollingLoggerConfiguration(),
                header,
                formatter,
                new ExceptionHandlingJobExecuter(new ThreadPooledJobExecuteQueue(), new BackgroundTaskJobExceptionHandlingStrategy()),
                new IntervalFileRoller(
                    configuration.MakeFileRollerConfiguration(),
                    currentTimeProvider,
                    pathInfoProvider)
                )
        {
        }

        public IntervalRollingFileTraceListener(RollingLoggerConfiguration configuration, object header, ILogFormatter formatter, IJobExecuter jobExecuter, IFileRoller roller)
            :base(configuration, header, formatter, jobExecuter, roller)
        {
        }
    }
}
