/*
 * Runs the mailbox antivirus processor end to end over in-memory configuration, a file object
 * store, and fake log and mail sinks taken from the transport tests. Start subclasses the
 * processor to expose its chains: Skips runs one preprocessing filter by index against a message's
 * properties, and Scan pushes a stored part through the processors. The tests change _config after
 * CreateStart, and the results show the processor reads those later values. Outcomes are checked
 * through the returned task, the rewritten part content, sent mails, statistics rows, the backup
 * folder and the scanning CSV.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using BusinessRules.Antivirus;
using BusinessRules.Scanning;
using Configuration.SecurityForExchange.Antivirus;
using Configuration.SecurityForExchange.Notifications;
using Configuration.SecurityForExchange.ScanExcludedItem;
using Enterprise.Common.XmlSerialization;
using Enterprise.Configuration.Subsets.Antivirus;
using Enterprise.Configuration.Subsets.EmailSendingSettings;
using Enterprise.Configuration.Subsets.Notifications;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.ObjectStore;
using Enterprise.Scanning.Antivirus;
using Enterprise.Statistics;
using InterceptorContext;
using Mailbox.Scanner;
using Stubs.Servers;
using Xunit;
using Log = Security.Tests.Transport.TransportJobsTests.Log;
using Mails = Security.Tests.Transport.TransportJobsTests.Mails;

namespace Security.Tests.Mailbox
{
    public class MailboxJobsTests : IDisposable
    {
        private static readonly IXmlSerializerProvider Xml = new RunTimeGenerationXmlSerializerProvider();
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "mailbox-" + Guid.NewGuid().ToString("N"));
        private readonly InMemoryConfigurationService _config = new InMemoryConfigurationService();
        private readonly AggregatingComponentDataSink _statistics = new AggregatingComponentDataSink();
        private readonly Log _log = new Log();
        private readonly Mails _mails = new Mails();
        /// <summary>
        /// Assigned in the constructor because its path depends on _folder, which a field
        /// initializer cannot reference.
        /// </summary>
        private readonly FileObjectStore _store;

        public MailboxJobsTests()
        {
            _store = new FileObjectStore(Path.Combine(_folder, "store"));
            // One notification subset serves all three notification kinds, so a flag set on it
            // applies to infected, corrupted and protected alerts alike.
            var notification = _config.Load<IEmailProtectionNotificationSubset>();
            // Baseline: protection is on, infected parts are deleted with a backup copy kept, an
            // update issue date is present, and the administrator is notified.
            _config.Set<IMailboxAntivirusGeneralSettings, bool>(s => s.ProtectionEnabled, true)
                .Set<IMailboxAntivirusGeneralSettings, int>(s => s.TimeoutInSeconds, 60)
                .Set<IMailboxAntivirusActionSettings, AntivirusAction>(s => s.Infected, AntivirusAction.Delete)
                .Set<IMailboxAntivirusActionSettings, bool>(s => s.SaveOriginalCopyToBackup, true)
                .Set<IAntivirusExclusionSettings3, IAntivirusExcludedFileMasksSettings>(s => s.ExcludedFileMasks, _config.Load<IAntivirusExcludedFileMasksSettings>())
                .Set<IAntivirusUpdateStatusSubset, DateTime?>(s => s.IssueDate, new DateTime(2024, 1, 1))
                .Set<IEmailSendingSettingsSubset, string>(s => s.AdministratorEmailAddress, "admin@x.com")
                .Set<IEmailProtectionNotificationSubset, bool>(s => s.SendEmailToAdministrator, true)
                .Set<INotificationListSubset, IEmailProtectionNotificationSubset>(s => s.InfectedObjectNotificationSubset, notification)
                .Set<INotificationListSubset, IEmailProtectionNotificationSubset>(s => s.CorruptedObjectNotificationSubset, notification)
                .Set<INotificationListSubset, IEmailProtectionNotificationSubset>(s => s.ProtectedObjectNotificationSubset, notification);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private Start CreateStart()
        {
            // A fresh Log fills the second logger argument, which these tests never inspect.
            return new Start(Transport.TransportJobsTests.CreateServices(_folder, _config, _store, _log, new Log(), _mails, _statistics));
        }

        private static VsapiMessage Part(string fileName = "file.zip", MessagePartType type = MessagePartType.MessageAttachment,
            string recipient = "user@x.com", string folder = "Inbox", string mimeType = "application/zip")
        {
            // Defaults describe one zip attachment in a mailbox's Inbox; the parameters vary only
            // what the filters look at.
            return new VsapiMessage { Subject = "Invoice", From = "s@x.com", AllRecipientEmailAddresses = "user@x.com", Size = 10, DatabaseName = "DB1",
                MailboxName = "boss@x.com", FolderName = folder, ReceivedByEmailAddress = recipient, PartType = type, FileName = fileName, MimeType = mimeType };
        }

        private static MessagePropertySet PropertiesOf(VsapiMessage message)
        {
            // Properties are the changes from the empty set, so every field set on the message is
            // carried over.
            return MessagePropertySet.EmptySet.ExtractChangedProperties(message, Xml);
        }

        /// <summary>
        /// Scans the part with the given content behind the licence filter; the content afterwards,
        /// read as the part's code page.
        /// </summary>
        private ProcessorTask<VsapiMessage> Scan(Start start, VsapiMessage part, byte[] content, out string newContent)
        {
            // The store object stays open through the scan so that the processors' rewrite can be
            // read back from the same object.
            using (var stored = _store.CreateObject())
            {
                stored.Write(content, 0, content.Length);
                var task = start.Scan(part, stored.Id);
                // Sized after the scan, because a replacement notice differs in length from the
                // original content.
                var bytes = new byte[stored.Size];
                stored.Seek(0, SeekOrigin.Begin);
                stored.Read(bytes, 0, bytes.Length);
                // Decoded with the code page reported by the processed task rather than a fixed
                // encoding.
                newContent = Encoding.GetEncoding(task.Message.GetCodepage()).GetString(bytes);
                return task;
            }
        }

        /// <summary>
        /// One-entry archive named "inner", so threat reports read "file.zip/inner".
        /// </summary>
        private static byte[] Zip(string text)
        {
            var stream = new MemoryStream();
            // leaveOpen keeps the memory stream usable after the archive is disposed, and disposal
            // is what writes the archive's central directory.
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            using (var entry = new StreamWriter(zip.CreateEntry("inner").Open()))
                entry.Write(text);
            return stream.ToArray();
        }

        [Fact]
        public void Protection_SwitchAndLicenceSkipThroughTheStart_FileMaskAndWhitelistedRecipientSkipBehindTheLicence()
        {
            // Protection off: preprocessing drops the part and records no statistics.
            _config.Set<IMailboxAntivirusGeneralSettings, bool>(s => s.ProtectionEnabled, false);
            var start = CreateStart();
            Assert.False(start.Preprocess(PropertiesOf(Part())).IsProcessNeeded);
            Assert.Empty(_statistics.GetRows<AntivirusStatisticsSchema>());

            // Protection on but no licence key: the part is still dropped, now logged as a
            // licensing error and counted once as Disabled and Pass.
            _config.Set<IMailboxAntivirusGeneralSettings, bool>(s => s.ProtectionEnabled, true);
            Assert.False(start.Preprocess(PropertiesOf(Part())).IsProcessNeeded);
            Assert.Contains(_log.Entries, entry => entry.StartsWith("Licensing|Error|The license on server") && entry.EndsWith("no license key is installed. Messages are not scanned."));
            var row = _statistics.GetRows<AntivirusStatisticsSchema>().Single();
            Assert.Equal(new object[] { AntivirusStatisticsElementSource.Mailbox, AntivirusScanResult.Disabled, FilterAction.Pass, 1UL }, new object[] { row.Source, row.Verdict, row.Action, row.Count });

            // The mask *.LOG matches trace.log regardless of case, and only for attachments; a
            // body part or another extension is not skipped.
            _config.Set<IAntivirusExcludedFileMasksSettings, bool>(s => s.Enabled, true)
                .Set<IAntivirusExcludedFileMasksSettings, IEnumerable<IFileMask>>(s => s.List, new[] { _config.Set<IFileMask, string>(s => s.Item, "*.LOG").Load<IFileMask>() });
            // Skips returns the filter's CanHandle result, so true means filter 2 takes the part
            // out of scanning.
            Assert.True(start.Skips(2, Part("trace.log")));
            Assert.False(start.Skips(2, Part("trace.log", MessagePartType.MessageBody)));
            Assert.False(start.Skips(2, Part("trace.txt")));

            // The whitelist entry for filter 3 matches on legacy DN, folder name or address mask.
            _config.Set<IGroupExpandedAntivirusUserScanExclusions, bool>(s => s.Enabled, true)
                .Set<IGroupExpandedAntivirusUserScanExclusions, IEnumerable<IScanExcludedItem>>(s => s.List, new[] { _config
                    .Set<IScanExcludedItem, string>(s => s.LegacyExchangeDn, "/o=Org/cn=Recipients/cn=vip")
                    .Set<IScanExcludedItem, string>(s => s.MailboxFolderName, "Safe")
                    .Set<IScanExcludedItem, string>(s => s.Email, "*@safe.com")
                    .Set<IScanExcludedItem, string>(s => s.DisplayName, "Safe partners").Load<IScanExcludedItem>() });
            // The legacy DN is matched regardless of case.
            Assert.True(start.Skips(3, Part(recipient: "/O=Org/cn=Recipients/cn=VIP")));
            Assert.True(start.Skips(3, Part(folder: "Safe")));
            Assert.True(start.Skips(3, Part(recipient: "a@safe.com")));
            // The IMCEA-encapsulated address is decoded before matching: +40 and +2E are the hex
            // codes of @ and a dot, giving an address the *@safe.com mask accepts.
            Assert.True(start.Skips(3, Part(recipient: "IMCEASMTP-a+40safe+2Ecom@org")));
            // The default recipient and folder match none of the keys.
            Assert.False(start.Skips(3, Part()));
        }

        [Fact]
        public void Scanning_DeletedPartsAreReplacedByNotices_AnInfectedPartIsBackedUp_AllAreCountedAndLogged()
        {
            var start = CreateStart();
            // With Delete as the action, the infected attachment is replaced by a text notice: the
            // task still passes, and the part is renamed with .txt and typed text/plain.
            var attachment = Scan(start, Part(), Zip("TEST-VIRUS-SIGNATURE-A"), out var notice);
            Assert.Equal(FilterAction.Pass, attachment.Action);
            Assert.Equal(new[] { "file.zip.txt", "file.zip.txt", "text/plain" }, new[] { attachment.Message.FileName, attachment.Message.DisplayName, attachment.Message.MimeType });
            Assert.Equal("The anti-virus deleted the attachment file.zip because it contained Test.Virus.A.", notice);
            // The administrator mail lists the threat by its path inside the archive.
            Assert.Contains("1. file.zip/inner: infected with Test.Virus.A<br/>", _mails.Sent.Single().Body);

            // An infected HTML body keeps its MIME type, and its notice is wrapped in HTML.
            var body = Scan(start, Part("", MessagePartType.MessageBody, mimeType: "text/html"), Encoding.ASCII.GetBytes("TEST-VIRUS-SIGNATURE-B"), out notice);
            Assert.Equal("text/html", body.Message.MimeType);
            Assert.Equal("<HTML><BODY><PRE>The anti-virus deleted this message text because it contained Test.Virus.B.</PRE></BODY></HTML>", notice);
            // No backup exists after the two replacements; one appears only after the Clean run
            // below.
            Assert.Empty(Directory.GetFiles(Path.Combine(_folder, "backup")));

            _config.Set<IMailboxAntivirusActionSettings, AntivirusAction>(s => s.Infected, AntivirusAction.Clean);
            // With Clean, the infected archive ends with the whole part deleted, and this time the
            // original is backed up.
            Assert.Equal(FilterAction.Delete, Scan(start, Part(folder: "Inbox/Invoices"), Zip("TEST-VIRUS-SIGNATURE-A"), out notice).Action);
            // The backup's .txt description joins database, mailbox and folder into one path, with
            // the folder's slash turned into a backslash.
            var backup = File.ReadAllLines(Directory.GetFiles(Path.Combine(_folder, "backup"), "*.txt").Single());
            Assert.Contains(@"Path=DB1\boss@x.com\Inbox\Invoices", backup);
            Assert.Contains("Type=Attachment", backup);
            // The two parts replaced by notices are counted as NoVirus passes under their new
            // names; only the part the task deleted counts as infected.
            Assert.Equal(new[] { "Mailbox NoVirus Pass 2", "Mailbox Infected Delete 1" },
                _statistics.GetRows<AntivirusStatisticsSchema>().Select(r => string.Join(" ", r.Source, r.Verdict, r.Action, r.Count)));
            // Skip(1) drops the CSV header. Columns 6, 7, 11 and 12 hold part type, file name,
            // verdict and action, and the body's empty name leaves a double space.
            Assert.Equal(new[] { "Attachment file.zip.txt NoVirus Pass", "Body  NoVirus Pass", "Attachment file.zip Infected Delete" },
                File.ReadAllLines(Path.Combine(_folder, "scanning.csv")).Skip(1).Select(line => line.Split(',')).Select(c => string.Join(" ", c[6], c[7], c[11], c[12])));
            Assert.Contains(_log.Entries, entry => entry.Contains("The part 'file.zip' of the message from s@x.com"));
        }

        [Fact]
        public void Notifications_CarryTheMailboxNameAndGoToThePartsRecipientAddresses()
        {
            // Recipients now get their own notice in addition to the administrator.
            _config.Set<IEmailProtectionNotificationSubset, bool>(s => s.SendEmailToRecipients, true);

            Scan(CreateStart(), Part(), Zip("TEST-VIRUS-SIGNATURE-B"), out _);

            // The administrator mail comes first, then the recipient mail addressed to the part's
            // receiving address plus the mailbox owner.
            Assert.Equal(new[] { "admin@x.com", "user@x.com,boss@x.com" }, _mails.Sent.Select(m => string.Join(",", m.ToRecipients)));
            Assert.Contains("in the mailbox boss@x.com (database DB1, folder Inbox).</p>1. file.zip/inner: infected with Test.Virus.B", _mails.Sent[0].Body);
            Assert.StartsWith("<p>The message 'Invoice' from s@x.com in your mailbox boss@x.com contained threats.</p>", _mails.Sent[1].Body);
            Assert.Equal("Anti-virus: threats in a message to you, 'Invoice'", _mails.Sent[1].Subject);
        }

        private sealed class Start : MailboxAntivirusProcessor
        {
            public Start(AntivirusProcessorServices services)
                : base(services)
            {
            }

            public bool Skips(int filter, VsapiMessage message)
            {
                // ElementAt counts from zero, so Skips(2, ...) runs the third filter in
                // GetFilters' order.
                return GetFilters().ElementAt(filter).CanHandle(new PreprocessFilterTask<VsapiMessage>(PropertiesOf(message), Xml));
            }

            public ProcessorTask<VsapiMessage> Scan(VsapiMessage message, Guid contentId)
            {
                // Runs the whole processor chain on a context pointing at the stored content; the
                // returned task carries the possibly rewritten message.
                return GetProcessors().Process(new ProcessorTask<VsapiMessage>(new MessageContext { Properties = PropertiesOf(message), ContentId = contentId }, Xml));
            }
        }
    }
}
