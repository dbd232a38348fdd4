// Stand-in for Microsoft Enterprise Library Logging: the log entry, the log writer that hands each
// entry to the listeners of its categories, the formatter contract, the formatted, flat file and
// rolling flat file (its tally-keeping writer) listeners, the roll interval and the listener
// instrumentation. Not the real library, which no registry serves here.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public class LogEntry
    {
        public LogEntry()
        {
            Categories = new List<string>();
            Priority = -1;
            Severity = TraceEventType.Information;
            Title = string.Empty;
            TimeStamp = DateTime.UtcNow;
            ExtendedProperties = new Dictionary<string, object>();
        }

        public LogEntry(object message, string category, int priority, int eventId, TraceEventType severity, string title, IDictionary<string, object> properties)
            : this()
        {
            Message = message == null ? null : message.ToString();
            Categories.Add(category);
            Priority = priority;
            EventId = eventId;
            Severity = severity;
            Title = title;
            if (properties != null)
            {
                ExtendedProperties = properties;
            }
        }

        public string Message { get; set; }
        public ICollection<string> Categories { get; set; }
        public int Priority { get; set; }
        public int EventId { get; set; }
        public TraceEventType Severity { get; set; }
        public string Title { get; set; }
        public DateTime TimeStamp { get; set; }
        public IDictionary<string, object> ExtendedProperties { get; set; }
    }

    /// <summary>
    /// Gives each entry to the listeners of its categories and to the all-events listeners, each listener once.
    /// </summary>
    public class LogWriter : IDisposable
    {
        private readonly IDictionary<string, IEnumerable<TraceListener>> _categorySources;
        private readonly IEnumerable<TraceListener> _allEventsListeners;

        public LogWriter(IDictionary<string, IEnumerable<TraceListener>> categorySources, IEnumerable<TraceListener> allEventsListeners)
        {
            _categorySources = categorySources ?? new Dictionary<string, IEnumerable<TraceListener>>();
            _allEventsListeners = allEventsListeners ?? new TraceListener[0];
        }

        public void Write(LogEntry log)
        {
            if (log == null)
            {
                throw new ArgumentNullException("log");
            }
            var listeners = log.Categories
                .SelectMany(category => _categorySources.TryGetValue(category, out var found) ? found : new TraceListener[0])
                .Concat(_allEventsListeners)
                .Distinct();
            foreach (var listener in listeners)
            {
                lock (listener.IsThreadSafe ? new object() : listener)
                {
                    listener.TraceData(new TraceEventCache(), log.Categories.FirstOrDefault(), log.Severity, log.EventId, log);
                    if (Trace.AutoFlush)
                    {
                        listener.Flush();
                    }
                }
            }
        }

        public void Dispose()
        {
            foreach (var listener in _categorySources.Values.SelectMany(found => found).Concat(_allEventsListeners).Distinct())
            {
                listener.Dispose();
            }
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Formatters
{
    public interface ILogFormatter
    {
        string Format(LogEntry log);
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Instrumentation
{
    /// <summary>
    /// Raises an event for each entry a listener wrote.
    /// </summary>
    public class LoggingInstrumentationProvider
    {
        public event EventHandler TraceListenerEntryWritten;

        public void FireTraceListenerEntryWrittenEvent()
        {
            var handler = TraceListenerEntryWritten;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners
{
    using Microsoft.Practices.EnterpriseLibrary.Logging.Instrumentation;

    public enum RollInterval
    {
        None,
        Minute,
        Hour,
        Day,
        Week,
        Month,
        Year,
        Midnight
    }

    public abstract class FormattedTraceListenerBase : TraceListener
    {
        private readonly LoggingInstrumentationProvider _instrumentationProvider = new LoggingInstrumentationProvider();

        protected FormattedTraceListenerBase(ILogFormatter formatter)
        {
            Formatter = formatter;
        }

        public ILogFormatter Formatter { get; set; }

        public LoggingInstrumentationProvider InstrumentationProvider
        {
            get { return _instrumentationProvider; }
        }
    }

    /// <summary>
    /// Writes each entry, through the formatter when there is one, as a line of its writer.
    /// </summary>
    public class FlatFileTraceListener : TextWriterTraceListener
    {
        public FlatFileTraceListener(StreamWriter writer)
            : base(writer)
        {
        }

        public ILogFormatter Formatter { get; set; }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            if (Filter != null && !Filter.ShouldTrace(eventCache, source, eventType, id, null, null, data, null))
            {
                return;
            }
            var entry = data as LogEntry;
            if (entry != null && Formatter != null)
            {
                WriteLine(Formatter.Format(entry));
            }
            else if (entry != null)
            {
                WriteLine(entry.Message);
            }
            else
            {
                base.TraceData(eventCache, source, eventType, id, data);
            }
        }
    }

    /// <summary>
    /// Only the tally-keeping writer of the rolling listener is reproduced.
    /// </summary>
    public static class RollingFlatFileTraceListener
    {
        /// <summary>
        /// A stream writer that counts the characters' bytes written to its file, starting from the file's length.
        /// </summary>
        public sealed class TallyKeepingFileStreamWriter : StreamWriter
        {
            public TallyKeepingFileStreamWriter(FileStream stream, Encoding encoding)
                : base(stream, encoding)
            {
                Tally = stream.Length;
            }

            public long Tally { get; private set; }

            public override void Write(char value)
            {
                base.Write(value);
                Tally += Encoding.GetByteCount(new[] { value });
            }

            public override void Write(char[] buffer)
            {
                base.Write(buffer);
                if (buffer != null)
                {
                    Tally += Encoding.GetByteCount(buffer);
                }
            }

            public override void Write(char[] buffer, int index, int count)
            {
                base.Write(buffer, index, count);
                Tally += Encoding.GetByteCount(buffer, index, count);
            }

            public override void Write(string value)
            {
                base.Write(value);
                if (value != null)
                {
                    Tally += Encoding.GetByteCount(value);
                }
            }

            /// <summary>
            /// Goes through the counting writes, as a stream writer may write a line past them.
            /// </summary>
            public override void WriteLine(string value)
            {
                Write(value);
                Write(CoreNewLine);
            }
        }
    }
}
