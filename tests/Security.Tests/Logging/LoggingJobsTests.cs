/*
 * Drives the logging stack's trace listeners with a hand-set clock and in-memory fakes, so
 * rolling, archiving and aggregation follow the moved time rather than real waiting. Each test
 * builds a listener and feeds it entries through the Trace helper, which wraps a message in a
 * LogEntry titled "title" under the "General" category. It then reads the result back from the
 * per-test temp folder or from the Memory listener. xUnit creates a new instance for every test,
 * so folder, clock and memory sink are fresh each time, and Dispose removes the folder afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Enterprise.Common;
using Enterprise.Common.Logging;
using Enterprise.Common.Mailing;
using Enterprise.Common.Threading;
using Enterprise.Common.Utilities;
using Enterprise.Configuration.Subsets.Logging;
using Enterprise.Logging;
using Enterprise.Logging.Aggregation;
using Enterprise.Logging.TraceListeners;
using Enterprise.Notifications.Notifiers;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;
using Xunit;

namespace Security.Tests.Logging
{
    public class LoggingJobsTests : IDisposable
    {
        /// <summary>
        /// A unique folder per instance keeps rolled file names such as svc[1].log from colliding
        /// between tests.
        /// </summary>
        private readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// Starts at the real time; tests that depend on a calendar boundary overwrite Now before
        /// building their listener.
        /// </summary>
        private readonly Clock _clock = new Clock { Now = DateTime.Now };
        private readonly Memory _memory = new Memory();

        public void Dispose() => Directory.Delete(_dir, true);

        [Fact]
        public void DailyRollingFile_StartsEachFileWithHeader_AndOpensNextDaysFileAfterMidnight()
        {
            // One minute before midnight, so the two-minute step below crosses into the next day
            // and changes the daily file name.
            _clock.Now = new DateTime(2026, 1, 5, 23, 59, 0);
            // The log path below names the folder only through this variable, so the files land in
            // the temp folder only if the listener expands the placeholder.
            Environment.SetEnvironmentVariable("SECURITY_TESTS_LOGS", _dir);
            var listener = new DailyRollingFileTraceListener(new FileRollingLoggerConfigurationBase
                { LogPath = Path.Combine("%SECURITY_TESTS_LOGS%", "logs"), NamingPattern = "app-{0:yyyyMMdd}", LogExtension = ".log", MatchPattern = "app-*", Autoflush = true },
                "HEADER", new Fmt(e => e.Message), _clock, new PathInfoProvider());

            Trace(listener, "before");
            _clock.Now = _clock.Now.AddMinutes(2);
            Trace(listener, "after");
            listener.Dispose();

            // Each day's file starts with its own header line, so the header appears once per file
            // rather than once per listener.
            Assert.Equal(new[] { "HEADER", "before" }, Lines("logs/app-20260105.log"));
            Assert.Equal(new[] { "HEADER", "after" }, Lines("logs/app-20260106.log"));
        }

        [Fact]
        public void IntervalRollingFile_RollsOnSizeAndInterval_ArchivesClosedFiles_AndDeletesOldestPastCountLimit()
        {
            // A 1 KB limit with a 2000-character entry forces a size roll on the next write. The
            // one-minute interval lets the later two-minute clock step force a time roll. A count
            // limit of 1 makes older archives get deleted.
            var configuration = new IntervalFileRollingLoggerConfiguration
                {
                    LogPath = _dir, NamingPattern = "svc", LogExtension = ".log", MatchPattern = "svc*", Autoflush = true,
                    FileSizeLimitInKb = 1, RollInterval = RollInterval.Minute, ArchiveEnabled = true, TotalFileCountLimit = 1
                };
            // The listener's own parts, but each archive job runs at once: on a thread pool, the count cleanup
            // of the next roll could pick and delete the closed log before its archive job had read it.
            var listener = new IntervalRollingFileTraceListener(configuration.MakeRollingLoggerConfiguration(), "HEADER", new Fmt(e => e.Message),
                new InlineJobs(), new IntervalFileRoller(configuration.MakeFileRollerConfiguration(), _clock, new PathInfoProvider()));

            // The first write goes to svc.log after the header. At about 2 KB the file is over the
            // 1 KB limit, so the next write opens svc[1].log and the closed file is zipped.
            Trace(listener, new string('x', 2000));
            Trace(listener, "past size");
            // Sorted so the comparison does not depend on directory listing order; the plain
            // svc.log is expected to be gone once its zip exists.
            Assert.Equal(new[] { "svc.log.zip", "svc[1].log" }, Directory.GetFiles(_dir).Select(Path.GetFileName).OrderBy(n => n));
            var zip = File.ReadAllBytes(PathOf("svc.log.zip"));
            // Reads the first ZIP local file header: the name length is at offset 26 and the
            // extra-field length at 28, after the 30-byte fixed header. The entry data therefore
            // starts at 30 plus both lengths; for the seven-character name svc.log with an empty
            // extra field, that is 37.
            int nameLength = BitConverter.ToInt16(zip, 26), dataStart = 30 + nameLength + BitConverter.ToInt16(zip, 28);
            Assert.Equal("svc.log", Encoding.ASCII.GetString(zip, 30, nameLength));
            // The entry data is read as raw deflate, so this expects the archiver to store the
            // entry compressed.
            using (var reader = new StreamReader(new DeflateStream(new MemoryStream(zip, dataStart, zip.Length - dataStart), CompressionMode.Decompress)))
                Assert.Equal(new[] { "HEADER", new string('x', 2000) }, reader.ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));

            // Two minutes against a one-minute interval forces a time roll, even though svc[1].log
            // is far below the size limit.
            _clock.Now = _clock.Now.AddMinutes(2);
            Trace(listener, "past interval");
            listener.Dispose();

            // After the second roll svc[1].log is archived, and the count limit of 1 leaves only
            // its zip, so svc.log.zip has been deleted.
            Assert.Equal(new[] { "svc[1].log.zip", "svc[2].log" }, Directory.GetFiles(_dir).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal(new[] { "HEADER", "past interval" }, Lines("svc[2].log"));
        }

        [Fact]
        public void ConfigurableIntervalRollingFile_RebuildsListenerWithNewSettings()
        {
            // Starts with no roll settings of its own; each assignment to Configuration below
            // rebuilds the inner listener, and file numbering continues from the files already
            // present.
            var listener = new ConfigurableIntervalRollingFileTraceListener(new LoggerConfiguration
                { LogPath = _dir, NamingPattern = "cfg", LogExtension = ".log", MatchPattern = "cfg*", Autoflush = true },
                new Fmt(e => "> " + e.Message), "HEADER", _clock, new PathInfoProvider());

            // Hourly rolling: the two-hour step after "one" makes "two" open cfg[1].log.
            listener.Configuration = new Settings { RollCondition = RollCondition.Hourly };
            Trace(listener, "one");
            _clock.Now = _clock.Now.AddHours(2);
            Trace(listener, "two");
            // Switching to no rolling starts cfg[2].log, and the further two-hour step no longer
            // rolls, so "four" follows "three" in the same file. Text written through ILogWriter
            // still gets the formatter's prefix, as the expected "> three" shows.
            listener.Configuration = new Settings { RollCondition = RollCondition.None };
            ((ILogWriter)listener).WriteLine("three");
            _clock.Now = _clock.Now.AddHours(2);
            Trace(listener, "four");
            listener.Dispose();

            Assert.Equal(new[] { "HEADER", "> one" }, Lines("cfg.log"));
            Assert.Equal(new[] { "HEADER", "> two" }, Lines("cfg[1].log"));
            Assert.Equal(new[] { "HEADER", "> three", "> four" }, Lines("cfg[2].log"));
        }

        [Fact]
        public void EmailTraceListener_SendsOneFormattedMailPerEntry_AndLogsFailureAsWarning()
        {
            var sender = new Sender();
            // The first formatter builds the subject from the entry title, the second builds the
            // body from the message.
            var listener = new EmailTraceListener(sender, ComponentLogger(), new Fmt(e => "Alert: " + e.Title), new Fmt(e => e.Message));

            // With no recipients, sending fails inside the listener; the test expects that failure
            // to be logged as one warning naming ArgumentNullException, not thrown.
            Trace(listener, "no recipients");
            Assert.Empty(sender.Sent);
            Assert.Equal(TraceEventType.Warning, Assert.Single(_memory.Entries).Severity);
            Assert.Contains("ArgumentNullException", _memory.Entries[0].Message);

            listener.ToRecipients = new[] { "admin@example.com" };
            Trace(listener, "disk full");

            // Sender records messages only in BeginSendMessage, so one entry shows the
            // asynchronous path was used once for this log entry.
            var mail = Assert.Single(sender.Sent);
            Assert.Equal("Alert: title", mail.Subject);
            // TrimEnd allows trailing whitespace after the formatted message.
            Assert.Equal("disk full", mail.Body.TrimEnd());
            Assert.Equal(new[] { "admin@example.com" }, mail.ToRecipients);
        }

        [Fact]
        public void CategoryEnabledEventLogListener_WritesEntryWithSeverityCategoryAndId_AndRefusesText()
        {
            // Points Mono's event log at a local store under the temp folder, so the written entry
            // can be read back below.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + _dir);
            var listener = new CategoryEnabledEventLogTraceListener("SecurityTests", "SecurityTestsLog", new Fmt(e => "Event: " + e.Message), new Categories());

            // The Categories fake maps a category to its name length, so "Scanning" becomes
            // category 8, which the assertion below checks.
            listener.TraceData(null, "Scanning", TraceEventType.Warning, 42, new LogEntry("virus found", "Scanning", 1, 42, TraceEventType.Warning, "", null));

            var entry = new EventLog("SecurityTestsLog", ".").Entries.Cast<EventLogEntry>().Last();
            Assert.Equal("Event: virus found", entry.Message);
            Assert.Equal(EventLogEntryType.Warning, entry.EntryType);
            Assert.Equal(42, entry.InstanceId);
            Assert.Equal(8, entry.CategoryNumber);
            // Only LogEntry data is accepted: plain text, whether passed to Write or as TraceData
            // payload, throws NotSupportedException.
            Assert.Throws<NotSupportedException>(() => listener.Write("text"));
            Assert.Throws<NotSupportedException>(() => listener.TraceData(null, "Scanning", TraceEventType.Warning, 1, "text"));
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
        }

        [Fact]
        public void AggregatingDecorator_PassesRepeatedEntriesOnceWithTheirCount()
        {
            // Groups identical entries inside a one-minute window measured on the fake clock.
            var decorator = new TraceListenerAggregatingDecorator(_memory, new LogEntriesGrouperFactory(TimeSpan.FromMinutes(1), _clock));

            Trace(decorator, "disk full");
            Trace(decorator, "other");
            Trace(decorator, "disk full");
            Trace(decorator, "disk full");
            // Nothing reaches the inner listener while the window is still open.
            Assert.Empty(_memory.Entries);
            _clock.Now = _clock.Now.AddMinutes(2);
            // Two minutes later the window has closed, so this call flushes the grouped entries:
            // the three "disk full" entries merge into one with a count suffix, and "other" passes
            // as it is. The assertion expects "later" itself not to be delivered yet.
            Trace(decorator, "later");

            Assert.Equal(new[] { "disk full (occurred 3 times)", "other" }, _memory.Entries.Select(e => e.Message));
        }

        [Fact]
        public void LoggerAndThreadExceptionLogger_WriteThroughLogWriter_AndRefuseEmptyData()
        {
            // The LogWriter maps the "General" category to the memory listener.
            var logger = new SyncLoggerFactory().CreateLogger(new LogWriter(new Dictionary<string, IEnumerable<TraceListener>> { { "General", new[] { _memory } } }, null));
            logger.Write("started", EventSeverity.Notification, "General", 5);

            var entry = Assert.Single(_memory.Entries);
            // Notification severity comes out as TraceEventType.Information.
            Assert.Equal(new object[] { "started", TraceEventType.Information, 5, "General" }, new object[] { entry.Message, entry.Severity, entry.EventId, entry.Categories.Single() });

            var threadLogger = new ThreadExceptionLogger(ComponentLogger(), EventSeverity.Critical);
            threadLogger.LogThreadException(this, new DataEventArgs<Exception>(new InvalidOperationException("outer", new IOException("inner"))));
            Assert.Equal(TraceEventType.Critical, _memory.Entries[1].Severity);
            // The inner exception must appear in the message in Exception.ToString's chained form,
            // joined by the arrow.
            Assert.Contains("InvalidOperationException: outer ---> System.IO.IOException: inner", _memory.Entries[1].Message);
            // An event carrying a null exception is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => threadLogger.LogThreadException(this, new DataEventArgs<Exception>(null)));
        }

        [Fact]
        public void EnumMapper_MapsThroughTheOwnEnumsCodes_AndRefusesAnUnmappedValue()
        {
            // Values are matched by their codes, not their names: Midnight maps to Daily, while
            // Minute has no counterpart and throws.
            Assert.Equal(RollCondition.Daily, EnumMapper.Map<RollInterval, RollCondition>(RollInterval.Midnight));
            Assert.Throws<ArgumentOutOfRangeException>(() => EnumMapper.Map<RollInterval, RollCondition>(RollInterval.Minute));
        }

        private IComponentLogger ComponentLogger() =>
            new ComponentLogger<EventSeverity>(new Logger(new LogWriter(null, new[] { _memory })), "Tests");

        private static void Trace(TraceListener listener, string message) =>
            listener.TraceData(null, "General", TraceEventType.Information, 1, new LogEntry(message, "General", 1, 1, TraceEventType.Information, "title", null));

        private string PathOf(string name) => Path.Combine(_dir, name);

        private string[] Lines(string name) => File.ReadAllLines(PathOf(name));

        private sealed class InlineJobs : IJobExecuter
        {
            /// <summary>
            /// Runs the job synchronously inside Add, so archiving finishes before the listener's
            /// next step.
            /// </summary>
            public void Add(Job job) => job();
            public void Dispose() { }
        }

        private sealed class Clock : ICurrentTimeProvider
        {
            public DateTime Now;
            /// <summary>
            /// The test sets Now directly; UTC is derived from it.
            /// </summary>
            public DateTime GetCurrentLocalTime() => Now;
            public DateTime GetCurrentUtcTime() => Now.ToUniversalTime();
        }

        /// <summary>
        /// Wraps a lambda so each test chooses its own output text.
        /// </summary>
        private sealed class Fmt : ILogFormatter
        {
            private readonly Func<LogEntry, string> _format;
            public Fmt(Func<LogEntry, string> format) => _format = format;
            public string Format(LogEntry log) => _format(log);
        }

        private sealed class Memory : TraceListener
        {
            public readonly List<LogEntry> Entries = new List<LogEntry>();
            /// <summary>
            /// The cast means a payload that is not a LogEntry throws; text writes are ignored.
            /// </summary>
            public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data) => Entries.Add((LogEntry)data);
            public override void Write(string message) { }
            public override void WriteLine(string message) { }
        }

        private sealed class Settings : ILoggerSettings
        {
            public int FileSizeLimitInMb { get; set; }
            public int TotalFileSizeLimitInMb { get; set; }
            /// <summary>
            /// Only RollCondition is varied; both size limits stay at 0.
            /// </summary>
            public RollCondition RollCondition { get; set; }
        }

        private sealed class Categories : ICategoryCodeLookup
        {
            /// <summary>
            /// The code is the name length, so the expected code can be computed from the category
            /// name.
            /// </summary>
            public short GetCategoryCode(string category) => (short)category.Length;
        }

        private sealed class Sender : IEmailSender
        {
            public readonly List<IEmailMessage> Sent = new List<IEmailMessage>();
            /// <summary>
            /// Records the message and returns no async result.
            /// </summary>
            public IAsyncResult BeginSendMessage(IEmailMessage message, AsyncCallback callback, object state) { Sent.Add(message); return null; }
            public void EndSendMessage(IAsyncResult asyncResult) { }
            /// <summary>
            /// Every other send path throws, so a test fails if the listener takes one of them.
            /// </summary>
            public void SendMessage(IEmailMessage message) => throw new NotSupportedException();
            public void SendMime(byte[] mimeContent) => throw new NotSupportedException();
            public IAsyncResult BeginSendMime(byte[] mimeContent, AsyncCallback callback, object state) => throw new NotSupportedException();
            public void EndSendMime(IAsyncResult asyncResult) => throw new NotSupportedException();
        }
    }
}
