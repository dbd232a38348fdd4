/*
 * Lets a file trace listener be reconfigured while in use. Assigning Configuration disposes the
 * current inner listener and builds a replacement through the subclass's ConstructTraceListener,
 * inside one lock. Every write path, both the TraceListener overrides and the explicit ILogWriter
 * methods, takes that same lock before forwarding, so a write never overlaps a swap. Configuration
 * has to be assigned before the first write, because the inner listener is only created by that
 * setter.
 */
using System.Diagnostics;
using Enterprise.Common;
using Enterprise.Notifications.Notifiers;
using Enterprise.Configuration.Subsets.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;

namespace Enterprise.Logging.TraceListeners
{
    public abstract class ConfigurableRollingFileTraceListenerBase : TraceListener, ILogWriter
    {
        /// <summary>
        /// Guards the inner listener reference both while it is replaced and while it is written
        /// to.
        /// </summary>
        private readonly object _lock = new object();
        private ILoggerSettings _configuration;
        /// <summary>
        /// Current inner listener; null until Configuration is first assigned.
        /// </summary>
        private TraceListener _textFileTraceListener;

        protected ConfigurableRollingFileTraceListenerBase(
            LoggerConfiguration staticConfiguration, ILogFormatter textLogFormatter, object logHeader, ICurrentTimeProvider currentTimeProvider, IPathInfoProvider pathInfoProvider)
        {
            AdvancedGuard.CheckValuesNotNull(new { staticConfiguration, textLogFormatter, logHeader, currentTimeProvider, pathInfoProvider });

            StaticConfiguration = staticConfiguration;
            TextLogFormatter = textLogFormatter;
            LogHeader = logHeader;
            CurrentTimeProvider = currentTimeProvider;
            PathInfoProvider = pathInfoProvider;
        }

        protected LoggerConfiguration StaticConfiguration { get; private set; }
        protected ILogFormatter TextLogFormatter { get; private set; }
        protected object LogHeader { get; private set; }
        protected ICurrentTimeProvider CurrentTimeProvider { get; private set; }
        protected IPathInfoProvider PathInfoProvider { get; private set; }

        public ILoggerSettings Configuration
        {
            get { return _configuration; }
            set
            {
                AdvancedGuard.CheckValuesNotNull(new { value });

                _configuration = value;

                lock (_lock)
                {
                    // The old listener is disposed before the replacement is constructed, so it
                    // releases what it holds first; on the first assignment there is nothing to
                    // dispose.
                    if (_textFileTraceListener != null)
                        _textFileTraceListener.Dispose();

                    _textFileTraceListener = ConstructTraceListener(value);
                }
            }
        }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            lock (_lock)
            {
                _textFileTraceListener.TraceData(eventCache, source, eventType, id, data);
            }
        }

        public override void Write(string message)
        {
            lock (_lock)
            {
                _textFileTraceListener.Write(message);
            }
        }

        public override void WriteLine(string message)
        {
            lock (_lock)
            {
                _textFileTraceListener.WriteLine(message);
            }
        }

        void ILogWriter.Write(string message)
        {
            lock (_lock)
            {
                // Plain strings from ILogWriter are wrapped in a LogEntry and run through the text
                // formatter, so they get the same layout as traced entries.
                _textFileTraceListener.Write(TextLogFormatter.Format(new LogEntry {Message = message}));
            }
        }

        void ILogWriter.WriteLine(string message)
        {
            lock (_lock)
            {
                _textFileTraceListener.WriteLine(TextLogFormatter.Format(new LogEntry {Message = message}));
            }
        }

        /// <summary>
        /// Called under the lock each time new settings are assigned; the listener it returns
        /// receives all writes until the next assignment.
        /// </summary>
        protected abstract TraceListener ConstructTraceListener(ILoggerSettings value);
    }
}
