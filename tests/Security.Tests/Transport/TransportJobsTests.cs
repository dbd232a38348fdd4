/*
 * Exercises the transport anti-virus processor end to end against a temporary folder that holds an
 * object store, a signature file, a backup folder and a CSV log. Each test instance builds its
 * configuration in the constructor, then creates a Start subclass that exposes the processor's
 * filter chain and processor chain. Preprocessing and single filters are driven with property sets
 * built from a sample message. Scans write bytes into the store and pass the object's id through
 * the processors. The outcome is checked against the message headers, subject and stamp, the
 * statistics rows, the backup files, the logs and the mails recorded in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using BusinessRules.Antivirus;
using BusinessRules.Antivirus.AntivirusScannerService;
using BusinessRules.Scanning;
using BusinessRules.Scanning.Logging;
using BusinessRules.Scanning.Transport;
using Configuration.SecurityForExchange.Antivirus;
using Configuration.SecurityForExchange.Notifications;
using Configuration.SecurityForExchange.ScanExcludedItem;
using Enterprise.Common.Logging;
using Enterprise.Common.Mailing;
using Enterprise.Common.XmlSerialization;
using Enterprise.Configuration.Subsets.Antivirus;
using Enterprise.Configuration.Subsets.EmailSendingSettings;
using Enterprise.Configuration.Subsets.Notifications;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.ObjectStore;
using Enterprise.Scanning.Antivirus;
using Enterprise.Scanning.Antivirus.Processor;
using Enterprise.Statistics;
using InterceptorContext;
using Stubs.Servers;
using Xunit;

namespace Security.Tests.Transport
{
    public class TransportJobsTests : IDisposable
    {
        /// <summary>
        /// One serializer provider serves every test, both to extract message properties and to
        /// read back the serialized header list.
        /// </summary>
        private static readonly IXmlSerializerProvider Xml = new RunTimeGenerationXmlSerializerProvider();
        /// <summary>
        /// Scanned messages are stamped with the version that VersionCalculator derives from this
        /// date, and the stamp filter compares against the same value.
        /// </summary>
        private static readonly DateTime IssueDate = new DateTime(2024, 1, 1);
        /// <summary>
        /// A GUID gives each test instance its own folder, so store objects, backups and the CSV
        /// file from other tests never appear in the counts and Single() calls below.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "transport-" + Guid.NewGuid().ToString("N"));
        private readonly InMemoryConfigurationService _config = new InMemoryConfigurationService();
        private readonly AggregatingComponentDataSink _statistics = new AggregatingComponentDataSink();
        /// <summary>
        /// Two separate records are kept so the tests can check that notifications reach the event
        /// log with one severity and the ordinary log with another.
        /// </summary>
        private readonly Log _log = new Log(), _eventLog = new Log();
        private readonly Mails _mails = new Mails();
        private readonly FileObjectStore _store;

        public TransportJobsTests()
        {
            _store = new FileObjectStore(Path.Combine(_folder, "store"));
            // Set returns the configuration, so the calls chain. The three Load calls supply
            // default subsets that later Set calls on the same subset types reconfigure.
            _config.Set<ITransportAntivirusGeneralSettings, bool>(s => s.ProtectionEnabled, true)
                .Set<ITransportAntivirusGeneralSettings, bool>(s => s.AddXHeaders, true)
                .Set<ITransportAntivirusGeneralSettings, bool>(s => s.AddSubjectPrefix, true)
                .Set<ITransportAntivirusGeneralSettings, bool>(s => s.SkipRepeatedScanning, true)
                .Set<ITransportAntivirusGeneralSettings, int>(s => s.TimeoutInSeconds, 60)
                .Set<ITransportAntivirusActionSettings, AntivirusAction>(s => s.Infected, AntivirusAction.CleanOrDelete)
                .Set<ITransportAntivirusActionSettings, AntivirusRestrictedAction>(s => s.Corrupted, AntivirusRestrictedAction.Block)
                .Set<ITransportAntivirusActionSettings, AntivirusRestrictedAction>(s => s.Protected, AntivirusRestrictedAction.Block)
                .Set<ITransportAntivirusActionSettings, bool>(s => s.SaveOriginalCopyToBackup, true)
                .Set<ITransportAntivirusActionSettings, FilterAction>(s => s.ErrorFilterAction, FilterAction.Block)
                .Set<ITransportAntivirusActionSettings, FilterAction>(s => s.TimeoutFilterAction, FilterAction.Delete)
                .Set<IAntivirusExclusionSettings3, IAntivirusExcludedFileMasksSettings>(s => s.ExcludedFileMasks, _config.Load<IAntivirusExcludedFileMasksSettings>())
                .Set<IAntivirusUpdateStatusSubset, DateTime?>(s => s.IssueDate, IssueDate)
                .Set<INotificationListSubset, IEmailProtectionNotificationSubset>(s => s.InfectedObjectNotificationSubset, _config.Load<IEmailProtectionNotificationSubset>())
                .Set<INotificationListSubset, IEmailProtectionNotificationSubset>(s => s.CorruptedObjectNotificationSubset, _config.Load<IEmailProtectionNotificationSubset>())
                .Set<INotificationListSubset, IEmailProtectionNotificationSubset>(s => s.ProtectedObjectNotificationSubset, _config.Load<IEmailProtectionNotificationSubset>());
        }

        public void Dispose()
        {
            // The delete is recursive, so it removes the store, the backup folder, the signature
            // file and the CSV log together.
            Directory.Delete(_folder, true);
        }

        private Start CreateStart()
        {
            return new Start(CreateServices(_folder, _config, _store, _log, _eventLog, _mails, _statistics));
        }

        /// <summary>
        /// The host's services over the stand-ins, as a start is given them; also used by the mailbox tests.
        /// </summary>
        internal static AntivirusProcessorServices CreateServices(string folder, InMemoryConfigurationService config, FileObjectStore store,
            Log log, Log eventLog, Mails mails, AggregatingComponentDataSink statistics)
        {
            // The one environment object serves as both the server environment and the identity
            // provider, which is why statistics rows carry this machine's name.
            var environment = new ExchangeServerEnvironment();
            var signatures = Path.Combine(folder, "signatures.txt");
            // Each line maps a threat name to the text the engine looks for. Content holding the
            // right side is reported as infected with the name on the left.
            File.WriteAllText(signatures, "Test.Virus.A=TEST-VIRUS-SIGNATURE-A\nTest.Virus.B=TEST-VIRUS-SIGNATURE-B\n");
            return new AntivirusProcessorServices
            {
                ConfigurationManager = config, ObjectStore = store, LicensingProvider = new UnlicensedLicensingProvider(),
                ScannerServicePool = AntivirusScannerServicePoolFactory.Create(store, new AntivirusEngine(signatures),
                    new ComponentLogger<ScanningLoggerEvents>(log, "Scanner"), config.Load<IAntivirusExclusionSettings3>()),
                BackupObjectInserter = new FolderBackupStorage(Path.Combine(folder, "backup")), EmailSender = mails,
                Logger = log, EventLogger = eventLog, StatisticsDataSink = statistics, ServerEnvironment = environment, ServerIdentityProvider = environment,
                ScanningCsvLogger = new CsvFileDataLogger<ScanningLoggerMessage>(Path.Combine(folder, "scanning.csv"))
            };
        }

        private static AntivirusTransportMessage Message(string recipients = "r1@x.com; r2@x.com", uint stamp = 0)
        {
            // The size of 10 is what the statistics row reports as its size. A stamp of 0 keeps
            // the stamp filter from matching unless a test passes the current version.
            return new AntivirusTransportMessage { Subject = "Invoice", From = "s@x.com", To = recipients, AllRecipientEmailAddresses = recipients, Size = 10, AntivirusStamp = stamp };
        }

        private static MessagePropertySet PropertiesOf(AntivirusTransportMessage message)
        {
            // Comparing against the empty set makes every property set on the message count as
            // changed, so the whole message ends up in the property set.
            return MessagePropertySet.EmptySet.ExtractChangedProperties(message, Xml);
        }

        private static string Header(ResultCore result)
        {
            var xml = result.ModifiedProperties.Properties["Headers"];
            // Single() requires the result to carry exactly one header, which holds for the skip
            // results checked here. A second header would make this throw rather than return.
            return ((MessageHeader[])Xml.Handle(typeof(MessageHeader[])).Deserialize(System.Xml.XmlReader.Create(new StringReader(xml)))).Single().Value;
        }

        private ProcessorTask<AntivirusTransportMessage> Scan(Start start, byte[] content)
        {
            // The scan runs inside the using block, so the stored object is disposed only after
            // the processors have returned their task.
            using (var stored = _store.CreateObject())
            {
                stored.Write(content, 0, content.Length);
                return start.Scan(Message(), stored.Id);
            }
        }

        private static byte[] Zip(Action<byte[]> damage = null)
        {
            var stream = new MemoryStream();
            // The stream is left open so it can still be read after the archive is disposed.
            // Disposing the archive writes the central directory, so ToArray must come after the
            // using block for those records to be in the bytes.
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            using (var entry = new StreamWriter(zip.CreateEntry("inner.txt").Open()))
                entry.Write(string.Concat(Enumerable.Repeat("some text ", 50)));
            var bytes = stream.ToArray();
            // The damage callback edits the finished archive bytes in place, after the central
            // directory has been written.
            damage?.Invoke(bytes);
            return bytes;
        }

        private static int IndexOf(byte[] bytes, string signature)
        {
            // ASCII decoding yields exactly one character per byte, even for bytes above 127, so
            // the character index it returns is also the byte offset.
            return Encoding.ASCII.GetString(bytes).IndexOf(signature, StringComparison.Ordinal);
        }

        [Fact]
        public void Protection_SwitchAndLicenceSkipThroughTheStart_WhitelistAndStampFiltersSkipBehindTheLicence()
        {
            // The start is built while protection is off and is then reused after the switch and
            // the exclusions change, so each preprocess call reflects the settings current at that
            // moment.
            _config.Set<ITransportAntivirusGeneralSettings, bool>(s => s.ProtectionEnabled, false);
            var start = CreateStart();
            var off = start.Preprocess(PropertiesOf(Message()));
            Assert.False(off.IsProcessNeeded);
            Assert.Equal("skipped: protection disabled", Header(off.ResultCore));
            Assert.Empty(_statistics.GetRows<AntivirusStatisticsSchema>());

            _config.Set<ITransportAntivirusGeneralSettings, bool>(s => s.ProtectionEnabled, true);
            var refused = start.Preprocess(PropertiesOf(Message()));
            Assert.False(refused.IsProcessNeeded);
            Assert.Equal("skipped: license", Header(refused.ResultCore));
            // No licence is installed, so after protection is turned on the preprocess step
            // refuses the message. It logs an error and records one statistics row: Disabled,
            // Pass, count 1 and the message's size of 10.
            Assert.Contains(_log.Entries, entry => entry.StartsWith("Licensing|Error|The license on server") && entry.EndsWith("no license key is installed. Messages are not scanned."));
            var row = _statistics.GetRows<AntivirusStatisticsSchema>().Single();
            Assert.Equal(new object[] { AntivirusScanResult.Disabled, FilterAction.Pass, 1UL, 10UL }, new object[] { row.Verdict, row.Action, row.Count, row.Size });

            _config.Set<IGroupExpandedAntivirusUserScanExclusions, bool>(s => s.Enabled, true)
                .Set<IGroupExpandedAntivirusUserScanExclusions, IEnumerable<IScanExcludedItem>>(s => s.List,
                    new[] { _config.Set<IScanExcludedItem, string>(s => s.Email, "*@safe.com").Load<IScanExcludedItem>() });
            // Filter index 2 is the recipient whitelist. It skips only when every recipient
            // matches the excluded mask, so one address outside the mask keeps the message in
            // scanning.
            Assert.True(start.Skips(2, Message("a@safe.com; b@safe.com")));
            Assert.False(start.Skips(2, Message("a@safe.com; c@other.com")));
            // Filter index 3 skips only on an exact stamp match. A stamp one below the current
            // version is scanned again.
            Assert.True(start.Skips(3, Message(stamp: VersionCalculator.CalculateVersion(IssueDate))));
            Assert.False(start.Skips(3, Message(stamp: VersionCalculator.CalculateVersion(IssueDate) - 1)));
        }

        [Fact]
        public void Scanning_CleanPassesStamped_InfectedIsDeletedPrefixedCountedBackedUpAndLogged()
        {
            var start = CreateStart();
            // These scans go straight to the processor chain, so the licence refusal in
            // preprocessing does not stop them.
            var clean = Scan(start, Encoding.ASCII.GetBytes("Hello"));
            Assert.Equal(FilterAction.Pass, clean.Action);
            Assert.Equal(new[] { "X-Antivirus-Status: processed by anti-virus", "X-Antivirus-Verdict: Ok" }, clean.Message.Headers.Select(h => h.Name + ": " + h.Value));
            Assert.Equal(VersionCalculator.CalculateVersion(IssueDate), clean.Message.AntivirusStamp);

            var infected = Scan(start, Encoding.ASCII.GetBytes("Hello TEST-VIRUS-SIGNATURE-A"));
            Assert.Equal(FilterAction.Delete, infected.Action);
            Assert.False(infected.Failed);
            Assert.Equal("[Virus found] Invoice", infected.Message.Subject);
            Assert.Equal("X-Antivirus-Verdict: Infected", infected.Message.Headers.Select(h => h.Name + ": " + h.Value).Last());
            // An infected message gets no version stamp, unlike the clean one, so it would not be
            // skipped as already scanned.
            Assert.Equal(0U, infected.Message.AntivirusStamp);
            var row = _statistics.GetRows<AntivirusStatisticsSchema>().Single(r => r.Verdict == AntivirusScanResult.Infected);
            Assert.Equal(new object[] { FilterAction.Delete, 1UL, Environment.MachineName }, new object[] { row.Action, row.Count, row.ServerIdentifier });
            // With SaveOriginalCopyToBackup on, the deleted original leaves a text record in the
            // backup folder naming the threat and the prefixed subject.
            var backup = File.ReadAllLines(Directory.GetFiles(Path.Combine(_folder, "backup"), "*.txt").Single());
            Assert.Contains("Virus=Test.Virus.A", backup);
            Assert.Contains("ObjectName=[Virus found] Invoice.eml", backup);
            Assert.Contains(_log.Entries, entry => entry.StartsWith("Engine|Notification|Anti-virus engine event ThreatDetectedEvent"));
            var csv = File.ReadAllLines(Path.Combine(_folder, "scanning.csv"));
            // The count covers both scans in this test, and the infected scan is the last line.
            Assert.Equal(3, csv.Length);
            Assert.Contains(",Infected,Delete", csv[2]);
        }

        [Fact]
        public void Scanning_RestrictedContentEngineErrorTimeoutAndFallbackTakeTheirConfiguredActions()
        {
            var start = CreateStart();
            // Content that starts with a ZIP local-header signature but is not a valid archive is
            // treated as corrupted. The configured restricted action Block shows up here as
            // FilterAction.Delete.
            Assert.Equal(FilterAction.Delete, Scan(start, Encoding.ASCII.GetBytes("PK\x03\x04 broken zip")).Action);
            // Setting bit 0 of the general-purpose flag in the first central-directory record
            // marks the entry as encrypted, so the engine reports it as password-protected.
            var protectedZip = Scan(start, Zip(bytes => bytes[IndexOf(bytes, "PK\x01\x02") + 8] |= 1));
            Assert.Equal(FilterAction.Delete, protectedZip.Action);
            Assert.Equal("PasswordProtected", protectedZip.Message.Headers.Last().Value);
            // Writing 12 into the compression-method field of the central-directory record makes
            // the engine report an error, which takes ErrorFilterAction Block.
            var error = Scan(start, Zip(bytes => bytes[IndexOf(bytes, "PK\x01\x02") + 10] = 12));
            Assert.Equal(FilterAction.Block, error.Action);
            Assert.Equal("EngineError", error.Message.Headers.Last().Value);
            // The fallback object's id reaches the processor instead of written content. It is
            // blocked and carries only one header, unlike a normal scan, which adds two.
            var fallback = start.Scan(Message(), FallbackStoreObject.Id);
            Assert.Equal(FilterAction.Block, fallback.Action);
            Assert.Equal("error", fallback.Message.Headers.Single().Value);

            // A fresh start is built after the timeout is set to zero. The scan then fails and
            // takes TimeoutFilterAction Delete.
            _config.Set<ITransportAntivirusGeneralSettings, int>(s => s.TimeoutInSeconds, 0);
            var timeout = Scan(CreateStart(), Encoding.ASCII.GetBytes("Hello"));
            Assert.Equal(FilterAction.Delete, timeout.Action);
            Assert.True(timeout.Failed);
        }

        [Fact]
        public void Notifications_InfectedMessageMailsAdministratorSenderRecipientsAndExtraAddresses_AndIsLogged()
        {
            _config.Set<IEmailSendingSettingsSubset, string>(s => s.AdministratorEmailAddress, "admin@x.com")
                .Set<IEmailProtectionNotificationSubset, bool>(s => s.SendEmailToAdministrator, true)
                .Set<IEmailProtectionNotificationSubset, bool>(s => s.SendEmailToSender, true)
                .Set<IEmailProtectionNotificationSubset, bool>(s => s.SendEmailToRecipients, true)
                .Set<IEmailProtectionNotificationSubset, bool>(s => s.SendEmailToAdditionalAddresses, true)
                .Set<IEmailProtectionNotificationSubset, string>(s => s.AdditionalAddresses, "e1@x.com; e2@x.com")
                .Set<IEmailProtectionNotificationSubset, bool>(s => s.ReportToEventLog, true);

            // Content holding the second signature produces one infected result, and with all four
            // notification switches on this yields four mails.
            Scan(CreateStart(), Encoding.ASCII.GetBytes("TEST-VIRUS-SIGNATURE-B"));

            // Mails are recorded in the order administrator, sender, recipients, additional
            // addresses. The semicolon-separated recipient strings come back as separate
            // addresses, joined here with commas for comparison.
            Assert.Equal(new[] { "admin@x.com", "s@x.com", "r1@x.com,r2@x.com", "e1@x.com,e2@x.com" }, _mails.Sent.Select(m => string.Join(",", m.ToRecipients)));
            Assert.All(_mails.Sent, mail => Assert.Equal(EmailMessageBodyType.Html, mail.BodyType));
            var admin = _mails.Sent[0];
            // Notification subjects use the prefixed subject, while the body quotes the original
            // subject and the full recipient string.
            Assert.Equal("Anti-virus: threats in the message '[Virus found] Invoice' from s@x.com", admin.Subject);
            Assert.Contains("in the message 'Invoice' from s@x.com to r1@x.com; r2@x.com.</p>1. content: infected with Test.Virus.B<br/>", admin.Body);
            Assert.Contains("Action: deleted. The original message is saved to backup.", admin.Body);
            Assert.Equal("Anti-virus: threats in your message '[Virus found] Invoice'", _mails.Sent[1].Subject);
            Assert.StartsWith("<p>The message 'Invoice' from s@x.com contained threats.</p>1. content: infected with Test.Virus.B", _mails.Sent[2].Body);
            Assert.Equal(admin.Subject, _mails.Sent[3].Subject);
            // Both logs get the same text in the Log record's format: category, severity, subject
            // and body, each followed by a newline. Only the severity differs.
            var logged = "Notifications|{0}|" + admin.Subject + Environment.NewLine + admin.Body + Environment.NewLine;
            Assert.Equal(string.Format(logged, "Warning"), _eventLog.Entries.Single());
            Assert.Contains(string.Format(logged, "Notification"), _log.Entries);
        }

        /// <summary>
        /// Gives the tests direct access to the processor's filter and processor chains. Scanning
        /// therefore bypasses the preprocess checks on the switch and the licence.
        /// </summary>
        private sealed class Start : TransportAntivirusProcessor
        {
            public Start(AntivirusProcessorServices services)
                : base(services)
            {
            }

            public bool Skips(int filter, AntivirusTransportMessage message)
            {
                // The index picks a filter by its position in the chain, so reordering the filters
                // changes which check each index reaches. True means that filter takes the
                // message, so it is not scanned.
                return GetFilters().ElementAt(filter).CanHandle(new PreprocessFilterTask<AntivirusTransportMessage>(PropertiesOf(message), Xml));
            }

            public ProcessorTask<AntivirusTransportMessage> Scan(AntivirusTransportMessage message, Guid contentId)
            {
                // The content id lets the processors read the stored bytes. The returned task
                // carries the action, the failure flag and the changed message.
                return GetProcessors().Process(new ProcessorTask<AntivirusTransportMessage>(new MessageContext { Properties = PropertiesOf(message), ContentId = contentId }, Xml));
            }
        }

        internal sealed class Log : ILogger
        {
            public readonly List<string> Entries = new List<string>();

            public void Write(string message, EventSeverity eventSeverity, string category, int eventId)
            {
                // The event id is not recorded. Tests match entries by the category, severity and
                // message text joined with bars.
                Entries.Add(category + "|" + eventSeverity + "|" + message);
            }
        }

        internal sealed class Mails : IEmailSender
        {
            public readonly List<IEmailMessage> Sent = new List<IEmailMessage>();

            public IAsyncResult BeginSendMessage(IEmailMessage message, AsyncCallback callback, object state)
            {
                // The message is recorded without calling the callback, and null is returned. Code
                // that needs the callback to run or the result to be non-null would not get them
                // here.
                Sent.Add(message);
                return null;
            }

            public void EndSendMessage(IAsyncResult asyncResult) { }
            /// <summary>
            /// The other sending methods throw, so a test fails if notifications are sent by any
            /// means other than BeginSendMessage.
            /// </summary>
            public void SendMessage(IEmailMessage message) { throw new NotSupportedException(); }
            public void SendMime(byte[] mimeContent) { throw new NotSupportedException(); }
            public IAsyncResult BeginSendMime(byte[] mimeContent, AsyncCallback callback, object state) { throw new NotSupportedException(); }
            public void EndSendMime(IAsyncResult asyncResult) { throw new NotSupportedException(); }
        }
    }
}
