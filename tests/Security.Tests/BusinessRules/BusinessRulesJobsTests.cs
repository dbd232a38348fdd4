/*
 * Tests the message-processing building blocks: preprocessing filters and processors run by
 * MessageProcessor, the recipient whitelist filter, the statistics filter, the scanning logger,
 * licence logging, message backup and the pooled event raiser. Each test feeds TransportMessage
 * objects, turned into a MessagePropertySet by PropertiesOf, through a TestProcessor whose filter
 * and processor lists it fills in. Results come back as properties holding XML-serialized strings,
 * which Header and the asserts deserialize with the same Xml provider. Every logger writes into
 * the test's Log, whose "severity|message" entries the tests compare in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BusinessRules.Scanning;
using BusinessRules.Scanning.Logging;
using BusinessRules.Scanning.Transport;
using Common;
using Enterprise.Common;
using Enterprise.Common.Licensing;
using Enterprise.Common.Localizing;
using Enterprise.Common.Logging;
using Enterprise.Common.Patterns.ObjectsPooling;
using Enterprise.Common.XmlSerialization;
using Enterprise.Configuration.ClientHolder.Interfaces;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Configuration.UpdateNotifications;
using Enterprise.Licensing;
using Enterprise.ObjectStore;
using Enterprise.Statistics;
using InterceptorContext;
using QuarantineBackup.Adapters.LegacyInterop;
using Xunit;

namespace Security.Tests.BusinessRules
{
    public class BusinessRulesJobsTests
    {
        /// <summary>
        /// Shared by the processors under test and by the asserts that decode their output, so both
        /// use the same serializer setup.
        /// </summary>
        private static readonly IXmlSerializerProvider Xml = new RunTimeGenerationXmlSerializerProvider();
        /// <summary>
        /// xUnit creates a new instance for each test, so each test begins with an empty log.
        /// </summary>
        private readonly Log _log = new Log();

        private static MessagePropertySet PropertiesOf(TransportMessage message)
        {
            // The changed properties against an empty set, i.e. every property the message has
            // set.
            return MessagePropertySet.EmptySet.ExtractChangedProperties(message, Xml);
        }

        private static TransportMessage Message(string subject, string recipients = "a@safe.com")
        {
            // The default recipient is in the whitelisted domain, and Size 10 is what the
            // statistics test sums.
            return new TransportMessage { Subject = subject, From = "s@x.com", AllRecipientEmailAddresses = recipients, Size = 10 };
        }

        private static MessageHeader Header(ResultCore result)
        {
            // The Headers property holds an XML-serialized MessageHeader array; Single also
            // asserts that exactly one header was written.
            var xml = result.ModifiedProperties.Properties["Headers"];
            return ((MessageHeader[])Xml.Handle(typeof(MessageHeader[])).Deserialize(System.Xml.XmlReader.Create(new StringReader(xml)))).Single();
        }

        [Fact]
        public void Preprocess_FirstFilterThatCanHandleDecides_NoneMeansProcess_ThrowingFilterGivesDefault()
        {
            // Both filters match "skip". Only the first one's CheckByLicense status shows up in
            // the header, which shows the first filter that can handle a message decides and the
            // second is not used.
            var processor = new TestProcessor(_log) { Filters = { new SubjectFilter("skip"), new SubjectFilter("skip", InterceptorStatus.Error) } };

            var skipped = processor.Preprocess(PropertiesOf(Message("skip")));
            Assert.False(skipped.IsProcessNeeded);
            // A skipped message changes only its headers.
            Assert.Equal(new[] { "Headers" }, skipped.ResultCore.ModifiedProperties.Properties.Keys);
            Assert.Equal("skipped: license", Header(skipped.ResultCore).Value);
            // When no filter matches, the message goes on to processing.
            Assert.True(processor.Preprocess(PropertiesOf(Message("scan"))).IsProcessNeeded);

            // A filter that throws, placed first, yields the default result: processing needed and
            // nothing modified. The matching filters after it do not decide.
            processor.Filters.Insert(0, new SubjectFilter(null));
            var failed = processor.Preprocess(PropertiesOf(Message("skip")));
            Assert.True(failed.IsProcessNeeded);
            Assert.Empty(failed.ResultCore.ModifiedProperties.Properties);
        }

        [Fact]
        public void Process_RunsFiltersThenProcessors_AndLogsFailureWithTheFormat()
        {
            // Going by the log assert below, {0} is the subject, {1} the exception, {2} the sender
            // and {3} the recipients.
            var processor = new TestProcessor(_log)
            {
                Filters = { new SubjectFilter("skip") }, Processors = { new ScanProcessor() },
                ExceptionMessageFormat = "'{0}' from {2} to {3} failed: {1}"
            };

            // The scan renames the subject to "[scanned] virus" and blocks it; the new subject
            // comes back as an XML-serialized string.
            var scanned = processor.Process(new MessageContext { Properties = PropertiesOf(Message("virus")) });
            Assert.Equal(FilterAction.Block, scanned.ResultCore.Action);
            Assert.True(scanned.UpdateContent);
            Assert.False(scanned.Failed);
            Assert.Equal("[scanned] virus", Xml.Handle(typeof(string)).Deserialize(
                System.Xml.XmlReader.Create(new StringReader(scanned.ResultCore.ModifiedProperties.Properties.Single(p => p.Key == "Subject").Value))));
            // A message skipped by the filter passes, and the processor is not run.
            Assert.Equal(FilterAction.Pass, processor.Process(new MessageContext { Properties = PropertiesOf(Message("skip")) }).ResultCore.Action);

            // A processor that throws marks the result failed and returns no changes.
            var failed = processor.Process(new MessageContext { Properties = PropertiesOf(Message("boom")) });
            Assert.True(failed.Failed);
            Assert.False(failed.UpdateContent);
            Assert.Empty(failed.ResultCore.ModifiedProperties.Properties);
            // The skipped message still logs Started and Succeeded. The failing one logs Started,
            // then the formatted error, then MessageProcessingFailed.
            Assert.Equal(new[] { "Medium|MessageProcessingStarted", "Medium|MessageProcessingSucceeded", "Medium|MessageProcessingStarted",
                "Medium|MessageProcessingSucceeded", "Medium|MessageProcessingStarted" }, _log.Entries.Take(5));
            Assert.StartsWith("Error|'boom' from s@x.com to a@safe.com failed: System.InvalidOperationException: scanner down", _log.Entries[5]);
            Assert.Equal("Error|MessageProcessingFailed", _log.Entries[6]);
        }

        [Fact]
        public void TransportFallbackProcessor_GivesFallbackContentTheFallbackActionAndErrorHeader()
        {
            // The fallback processor comes before the scanner, which on its own would block this
            // message.
            var processor = new TestProcessor(_log)
            {
                Processors = { new TransportFallbackProcessor<TransportMessage> { FallbackObjectAction = FilterAction.Delete,
                    InterceptorStatusHeaderFactory = new InterceptorStatusHeaderFactory("X-Status") }, new ScanProcessor() }
            };

            // Content with the fallback store object's id gets Delete, the configured fallback
            // action, instead of the scanner's Block, together with an "error" status header.
            var result = processor.Process(new MessageContext { Properties = PropertiesOf(Message("virus")), ContentId = FallbackStoreObject.Id });

            Assert.Equal(FilterAction.Delete, result.ResultCore.Action);
            Assert.Equal("X-Status", Header(result.ResultCore).Name);
            Assert.Equal("error", Header(result.ResultCore).Value);
            Assert.Equal(FilterAction.Block, processor.Process(new MessageContext { Properties = PropertiesOf(Message("virus")) }).ResultCore.Action);
        }

        [Fact]
        public void RecipientAddressBasedFilter_SkipsWhenAllRecipientsAreWhitelisted()
        {
            var processor = new TestProcessor(_log) { Filters = { new WhitelistFilter(_log) } };

            // Both recipients end in the whitelisted domain, so the message is skipped; this logs
            // one entry through the processor's logger and one through the filter's.
            Assert.False(processor.Preprocess(PropertiesOf(Message("hi", "a@safe.com; b@safe.com"))).IsProcessNeeded);
            Assert.Equal(new[] { "Medium|WhiteListSkipped",
                "Informational|The message with subject 'hi' was skipped because all of its recipients are in the whitelist." }, _log.Entries);

            // One recipient is outside the whitelist, so the message is processed and no new entry
            // is logged.
            Assert.True(processor.Preprocess(PropertiesOf(Message("hi", "a@safe.com, c@other.com"))).IsProcessNeeded);
            Assert.Equal(2, _log.Entries.Count);
        }

        [Fact]
        public void StatisticsAwareFilter_PutsSkippedMessagesIntoTheSink()
        {
            var sink = new AggregatingComponentDataSink();
            var processor = new TestProcessor(_log) { Filters = { new StatisticsFilter(sink) } };

            // Only "scan" is not skipped. The three skipped messages are grouped by subject:
            // "skip" counts 2 with sizes 10 + 10 = 20, "other" 1 with 10.
            foreach (var subject in new[] { "skip", "skip", "other", "scan" })
                processor.Preprocess(PropertiesOf(Message(subject)));

            var rows = sink.GetRows<Row>().ToArray();
            Assert.Equal(new[] { "skip:2:20", "other:1:10" }, rows.Select(row => row.Subject + ":" + row.Count + ":" + row.Size));
        }

        [Fact]
        public void TransportScanningLogger_WritesCsvRowAndComponentLine()
        {
            var file = Path.GetTempFileName();
            var logger = new TransportScanningLogger<TransportMessage, string>(new ComponentLogger<ScanningLoggerEvents>(_log, "Scan"),
                "Transport", new CurrentTimeProvider(), new CsvFileDataLogger<ScanningLoggerMessage>(file), "{0} -> {1}, {2}: {3}, {4}");

            // The subject holds a comma, which the CSV row must quote.
            logger.WriteMessageProcessed(new ScanContext { Message = Message("a, b"), FilterAction = FilterAction.Block }, null, "Infected");

            var lines = File.ReadAllLines(file);
            // One header line and one data line.
            Assert.Equal(2, lines.Length);
            Assert.StartsWith("ProcessingLocalTime,SubmitTime,HandlerName,Subject,From,To,Type,", lines[0]);
            Assert.Contains(",Transport,\"a, b\",s@x.com,a@safe.com,Email,,10,,00:00:00,Infected,Block", lines[1]);
            // With the format "{0} -> {1}, {2}: {3}, {4}", the line is sender, recipients,
            // subject, scan result and action.
            Assert.Equal(new[] { "Informational|s@x.com -> a@safe.com, a, b: Infected, Block" }, _log.Entries);
        }

        [Fact]
        public void LicenseLogHelper_WritesTheMessageOfEachInvalidLicence()
        {
            var logger = new ComponentLogger<LicensingEventType>(_log, "Licensing");
            var resources = new ResourceProvider();
            // The functional None case writes nothing, so four reasons give three entries.
            foreach (var reason in new[] { InvalidityReason.EvaluationKeyBlackListed, InvalidityReason.DateTicks, InvalidityReason.NoKey, InvalidityReason.None })
                LicenseLogHelper.WriteToLog(logger, new LicensingStatusInfo
                    { IsFunctional = reason == InvalidityReason.None, InvalidityReason = reason, ActiveKey = new LicenseKeyInfo { Number = "KEY-1" } }, resources);

            Assert.Equal(3, _log.Entries.Count);
            // The message names the key number and this machine's name.
            Assert.Equal("Error|The evaluation key KEY-1 used on server " + Environment.MachineName + " is blacklisted. Install another key.", _log.Entries[0]);
            Assert.EndsWith("are not valid: the bases are dated later than the license allows. Messages are not scanned.", _log.Entries[1]);
            Assert.EndsWith("is not valid: no license key is installed. Messages are not scanned.", _log.Entries[2]);
        }

        [Fact]
        public void Backuper_SavesMessageAndStoredObjectWithAllProperties()
        {
            // A fresh folder under the temp path, so no earlier objects are found.
            var store = new FileObjectStore(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            var saved = new SaveableObject();
            var backuper = new TestBackuper(saved, _log) { BackupMessageFormat = "Backup of '{0}'" };
            var message = Message("hi");
            message.DeliveryTime = new DateTime(2020, 1, 2);

            using (var storeObject = store.CreateObject())
            {
                // The callback passed by Backup adds "Custom" = 5 to the saved properties.
                backuper.Backup(message, storeObject);

                Assert.Same(storeObject, saved.ObjectInStore);
                // The store object's id is saved in "B" form, with braces.
                Assert.Equal(storeObject.Id.ToString("B"), saved.Values["StoreObjectID"]);
            }
            Assert.True(saved.IsSaved);
            // The server names come from Server, the addresses and subject from the message.
            // TimeSent was never set, so it is saved as null.
            Assert.Equal(new object[] { "vs", "cluster", "host", TestBackuper.Installation, "s@x.com", "hi", "a@safe.com", message.DeliveryTime, null, 5 },
                new[] { "VirtualServerName", "ClusterName", "ServerHostName", "InstallationId", "FromAddress", "Subject", "ToAddresses",
                    "TimeReceived", "TimeSent", "Custom" }.Select(name => saved.Values[name]));
            Assert.Equal(new[] { "Verbose|Backup of 'hi'" }, _log.Entries);
            // The slash is removed from the subject and ".eml" is added.
            Assert.Equal("Reply.eml", backuper.FileName("Re/ply"));
        }

        [Fact]
        public void RemoteSubsetUpdatedEventRaiserAdapterForPool_RaisesThroughPooledObjectAndGivesItBack()
        {
            var raiser = new Raiser();
            // The pool holds one object, so the second raise works only if the first gave it back.
            var pool = new ObjectsPool<IRemoteSubsetUpdatedEventRaiser>(new[] { raiser });
            var adapter = new RemoteSubsetUpdatedEventRaiserAdapterForPool(pool);

            adapter.RaiseSubsetUpdatedEvent("A");
            adapter.RaiseSubsetUpdatedEvent("B");

            Assert.Equal(new[] { "A", "B" }, raiser.Raised);
            using (var holder = pool.GetObject(TimeSpan.Zero))
            {
                Assert.Same(raiser, holder.Value);
                // While the holder keeps the only object, a second request times out.
                Assert.Throws<TimeoutException>(() => pool.GetObject(TimeSpan.FromMilliseconds(10)));
            }
        }

        private sealed class Log : ILogger
        {
            public readonly List<string> Entries = new List<string>();

            public void Write(string message, EventSeverity eventSeverity, string category, int eventId)
            {
                // Keeps severity and message only; category and event id are dropped.
                Entries.Add(eventSeverity + "|" + message);
            }
        }

        private sealed class TestProcessor : MessageProcessor<TransportMessage>
        {
            /// <summary>
            /// Public lists, so a test can add or insert filters and processors after construction.
            /// </summary>
            public readonly List<IHandler<PreprocessFilterTask<TransportMessage>>> Filters = new List<IHandler<PreprocessFilterTask<TransportMessage>>>();
            public readonly List<IHandler<ProcessorTask<TransportMessage>>> Processors = new List<IHandler<ProcessorTask<TransportMessage>>>();

            public TestProcessor(Log log) : base(Xml, new ComponentLogger<MessageProcessorEvents>(log, "Processor"))
            {
            }

            protected override IEnumerable<IHandler<PreprocessFilterTask<TransportMessage>>> GetFilters() => Filters;
            protected override IEnumerable<IHandler<ProcessorTask<TransportMessage>>> GetProcessors() => Processors;
        }

        /// <summary>Skips messages with its subject (null throws) and marks them with a status header.</summary>
        private sealed class SubjectFilter : PreprocessFilter<TransportMessage>
        {
            private readonly string _subject;
            private readonly InterceptorStatus _status;

            public SubjectFilter(string subject, InterceptorStatus status = InterceptorStatus.CheckByLicense)
            {
                _subject = subject;
                _status = status;
            }

            /// <summary>
            /// A null subject makes the filter throw, to test how a failing filter is handled.
            /// </summary>
            protected override bool MustMessageBeSkipped(TransportMessage message) =>
                _subject == null ? throw new InvalidOperationException("filter down") : message.Subject == _subject;

            /// <summary>
            /// The skipped message gets one status header carrying this filter's status.
            /// </summary>
            protected override void UpdateProperties(TransportMessage message) =>
                message.Headers = new[] { new InterceptorStatusHeaderFactory("X-Status").Create(_status) };
        }

        private sealed class ScanProcessor : Processor<TransportMessage>
        {
            protected override FilterAction Process(TransportMessage message, Guid storeObjectId, out bool updateContent, out bool failed)
            {
                // Throws before the out parameters are set, which the exception makes legal.
                if (message.Subject == "boom")
                    throw new InvalidOperationException("scanner down");
                message.Subject = "[scanned] " + message.Subject;
                updateContent = true;
                failed = false;
                // The prefixed subject still contains the original text, so "virus" gives Block.
                return message.Subject.Contains("virus") ? FilterAction.Block : FilterAction.Pass;
            }
        }

        private sealed class WhitelistFilter : RecipientAddressBasedFilter<TransportMessage>
        {
            public WhitelistFilter(Log log) : base(new ComponentLogger<ScanningLoggerEvents>(log, "Filter"), new ComponentLogger<MessageFilterEvents>(log, "Tests"))
            {
            }

            /// <summary>
            /// A recipient counts as whitelisted when its address ends in this domain.
            /// </summary>
            protected override IEnumerable<Regex> GetRecipientAddressWhiteList() => new[] { new Regex("@safe\\.com$") };
        }

        [StatisticsComponent]
        public class Row
        {
            /// <summary>
            /// Rows are grouped by Key; Counter counts the messages in a group and Accumulator sums
            /// their sizes.
            /// </summary>
            [Key] public string Subject { get; set; }
            [Counter] public ulong Count { get; set; }
            [Accumulator] public ulong Size { get; set; }
        }

        private sealed class StatisticsFilter : StatisticsAwareFilter<TransportMessage, Row>
        {
            private readonly IComponentDataSink _sink;

            public StatisticsFilter(IComponentDataSink sink) => _sink = sink;

            /// <summary>
            /// Skips every message except "scan", and only skipped messages reach the sink.
            /// </summary>
            protected override bool MustMessageBeSkipped(TransportMessage message) => message.Subject != "scan";
            protected override IComponentDataSink GetStatisticsDataSink() => _sink;
            /// <summary>
            /// Count is left unset here; the sink fills it in, as the expected counts of 2 and 1
            /// show.
            /// </summary>
            protected override Row GetStatisticsSchema(TransportMessage message) => new Row { Subject = message.Subject, Size = (ulong)message.Size };
        }

        private sealed class ScanContext : IMessageScanContext<TransportMessage, string>
        {
            public TransportMessage Message { get; set; }
            public string ScanResult { get; set; }
            public IStoreObject Content { get; set; }
            public IStoreObject OriginalCopy { get; set; }
            public FilterAction FilterAction { get; set; }
            public bool WasBackuped { get; set; }
            public TimeSpan ScanningTime { get; set; }
        }

        /// <summary>
        /// Acts as its own backup inserter, so the backup is saved into the SaveableObject that the
        /// test inspects.
        /// </summary>
        private sealed class TestBackuper : Backuper, IBackupObjectInserter
        {
            public static readonly Guid Installation = Guid.NewGuid();
            private readonly SaveableObject _saveableObject;
            private readonly Log _log;

            public TestBackuper(SaveableObject saveableObject, Log log) : base(new Server(), new Server())
            {
                _saveableObject = saveableObject;
                _log = log;
            }

            /// <summary>
            /// Exposes the protected BackupMessage and CreateMessageFileName to the test.
            /// </summary>
            public void Backup(IMessage message, IStoreObject storeObject) => BackupMessage(message, storeObject, saveable => saveable["Custom"] = 5);
            public string FileName(string subject) => CreateMessageFileName(subject);
            protected override IComponentLogger GetLogger() => new ComponentLogger<ScanningLoggerEvents>(_log, "Backup");
            protected override IBackupObjectInserter GetBackupObjectInserter() => this;
            public ISaveableObject CreateSaveableObject() => _saveableObject;
        }

        private sealed class Server : IExchangeServerEnvironment, IConfigurationManager, IInstallationIdentitySubset
        {
            public string VirtualServerName => "vs";
            public string ClusterName => "cluster";
            public string ServerHostName => "host";
            /// <summary>
            /// Returns this object as any subset type, so a Load works only for the interfaces
            /// Server implements; any other type throws InvalidCastException.
            /// </summary>
            public TSubset Load<TSubset>() => (TSubset)(object)this;
            public void Save(object subset) => throw new NotSupportedException();
            public Guid InstallationIdentifier => TestBackuper.Installation;
        }

        private sealed class SaveableObject : ISaveableObject
        {
            public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
            public bool IsSaved;
            public IStoreObject ObjectInStore { get; set; }
            /// <summary>
            /// Set-only, so the test reads the saved properties through Values.
            /// </summary>
            public object this[string propertyName] { set => Values[propertyName] = value; }
            public void Save() => IsSaved = true;
        }

        private sealed class Raiser : IRemoteSubsetUpdatedEventRaiser
        {
            public readonly List<string> Raised = new List<string>();
            public void RaiseSubsetUpdatedEvent(string subsetType) => Raised.Add(subsetType);
        }
    }
}
