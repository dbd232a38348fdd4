/*
 * Tests the antivirus scanner service against a signature engine loaded from a text file in a temp
 * folder. Scan input is first written to a file object store and then passed by id. Helpers build
 * nested zip archives and collect engine event object names, and Exclusions fills the in-memory
 * configuration with an *.exe mask and a depth limit of 1. Other tests cover serializing a result,
 * the manager and adapter layer over the same engine, and the out-of-process host's start-up and
 * failure path. The collection runs without parallel tests because two tests swap process-wide
 * state: the console output and the Mono event log variable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using BusinessRules.Antivirus.AntivirusScannerService;
using BusinessRules.Antivirus.AntivirusScannerService.EngineEvents;
using BusinessRules.Scanning;
using Configuration.SecurityForExchange.Antivirus;
using Enterprise.Common.Logging;
using Enterprise.Common.Patterns.ObjectsPooling;
using Enterprise.ObjectStore;
using Enterprise.Scanning.Antivirus;
using Scanning.Antivirus.Engine;
using Scanning.Antivirus.Engine.Interop;
using Stubs.Servers;
using Updater.BusinessRules.Interfaces;
using Xunit;

namespace Security.Tests.Scanner
{
    [CollectionDefinition(nameof(ScannerJobsTests), DisableParallelization = true)]
    [Collection(nameof(ScannerJobsTests))]
    public class ScannerJobsTests : IDisposable
    {
        private readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        private readonly string _signatures;
        private readonly AntivirusEngine _engine;
        private readonly FileObjectStore _store;
        private readonly Log _log = new Log();
        private readonly InMemoryConfigurationService _config = new InMemoryConfigurationService();
        private readonly AntivirusScannerService _service;

        public ScannerJobsTests()
        {
            // Two signature lines of name=pattern, so the engine starts with 2 records, as the
            // management test checks.
            File.WriteAllText(_signatures = Path.Combine(_dir, "signatures.txt"), "Test.Virus=EVIL\nTest.Worm=WORM\n");
            _engine = new AntivirusEngine(_signatures);
            _store = new FileObjectStore(Path.Combine(_dir, "store"));
            _service = new AntivirusScannerService(_store, _engine, _log);
        }

        public void Dispose() => Directory.Delete(_dir, true);

        private AntivirusScannerResult Scan(byte[] content, CleaningMode mode = CleaningMode.Simulate, double seconds = 60)
        {
            // The object is closed before the scan; the service opens it again by its id.
            Guid id;
            using (var storeObject = _store.CreateObject())
            {
                storeObject.Write(content, 0, content.Length);
                id = storeObject.Id;
            }
            return _service.Scan(new AntivirusScanningParameters(id, TimeSpan.FromSeconds(seconds), mode, ScanningMode.HeuristicArchivesScanning));
        }

        private static byte[] Bytes(string text) => Encoding.ASCII.GetBytes(text);

        private static byte[] Zip(params (string Name, byte[] Content)[] entries)
        {
            var stream = new MemoryStream();
            // The archive completes its content when disposed, and ToArray still works on the
            // memory stream afterwards.
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create))
                foreach (var entry in entries)
                    using (var entryStream = archive.CreateEntry(entry.Name).Open())
                        entryStream.Write(entry.Content, 0, entry.Content.Length);
            return stream.ToArray();
        }

        /// <summary>
        /// Each event is cast to the common base to read ObjectName, so every TEvent used here must
        /// derive from EngineEventBase.
        /// </summary>
        private static string[] Names<TEvent>(AntivirusScannerResult result) => result.EngineEvents.OfType<TEvent>().Cast<EngineEventBase>().Select(e => e.ObjectName).ToArray();

        private IAntivirusExclusionSettings3 Exclusions(bool useMaximumDepth)
        {
            // Every call overwrites the same configuration entries, so the latest call decides
            // UseMaximumDepth.
            _config.Set<IFileMask, string>(m => m.Item, "*.exe")
                .Set<IAntivirusExcludedFileMasksSettings, bool>(s => s.Enabled, true)
                .Set<IAntivirusExcludedFileMasksSettings, IEnumerable<IFileMask>>(s => s.List, new[] { _config.Load<IFileMask>() })
                .Set<IAntivirusExclusionSettings3, IAntivirusExcludedFileMasksSettings>(s => s.ExcludedFileMasks, _config.Load<IAntivirusExcludedFileMasksSettings>())
                .Set<IAntivirusExclusionSettings3, bool>(s => s.UseMaximumDepth, useMaximumDepth)
                .Set<IAntivirusExclusionSettings3, int>(s => s.MaximumDepth, 1);
            return _config.Load<IAntivirusExclusionSettings3>();
        }

        [Fact]
        public void Scan_InfectedAndClean_ExcludedMaskIsSkipped_ExclusionSettingsSetTheMaximumDepth()
        {
            // "EVIL" anywhere in the content matches Test.Virus.
            var infected = Scan(Bytes("x EVIL x"));
            Assert.Equal(AntivirusScanResult.Infected, infected.EngineResult);
            Assert.Equal("Test.Virus", Assert.Single(infected.EngineEvents.OfType<ThreatDetectedEvent>()).ThreatName);
            var clean = Scan(Bytes("clean"));
            Assert.Equal(AntivirusScanResult.Ok, clean.EngineResult);
            Assert.Empty(Names<ThreatDetectedEvent>(clean));

            // The outer zip holds an excluded a.exe carrying Test.Virus and a nested zip whose
            // b.txt carries Test.Worm.
            var zip = Zip(("a.exe", Bytes("EVIL")), ("inner.zip", Zip(("b.txt", Bytes("WORM")))));
            _service.ExclusionSettings = Exclusions(true);
            // With depth limited to 1, the nested archive is reported as too deep, and the
            // excluded a.exe gives no detection, so no threat is found.
            var limited = Scan(zip);
            Assert.Equal(new[] { "inner.zip" }, Names<ScanDepthExceededEvent>(limited));
            Assert.Empty(Names<ThreatDetectedEvent>(limited));
            _service.ExclusionSettings = Exclusions(false);
            // Without the limit the nested worm is found and named by its path through the
            // archive, while a.exe stays excluded.
            Assert.Equal(new[] { "inner.zip/b.txt" }, Names<ThreatDetectedEvent>(Scan(zip)));
        }

        [Fact]
        public void Scan_InvalidBasesAreLogged_TimeoutCodeGivesTimeout_OtherEngineErrorIsThrown()
        {
            // A zero timeout yields Timeout as a result rather than an exception.
            Assert.Equal(AntivirusScanResult.Timeout, Scan(Bytes("x"), seconds: 0).EngineResult);
            // An undefined cleaning mode makes the engine report its invalid-argument code, which
            // surfaces as an exception carrying that code; neither failure is logged.
            Assert.Equal(AntivirusEngine.InvalidArgumentErrorCode, Assert.Throws<AntivirusEngineException>(() => Scan(Bytes("x"), (CleaningMode)9)).ErrorCode);
            Assert.Empty(_log.Messages);

            // After Reload, a file with no name=pattern line yields InvalidBases, and that failure
            // is logged once.
            File.WriteAllText(_signatures, "no signature here\n");
            _engine.Reload();
            Assert.Equal(AntivirusScanResult.InvalidBases, Scan(Bytes("x")).EngineResult);
            Assert.Contains("InvalidBasesException", Assert.Single(_log.Messages));
        }

        [Fact]
        public void Result_SurvivesDataContractRoundTrip_AndTheExtensionsReadIt()
        {
            var zip = Zip(("locked.txt", Bytes("secret")), ("a.txt", Bytes("EVIL")), ("broken.zip", Bytes("PK\x03\x04 WORM")));
            // Sets bit 0 of the general-purpose flag in the first entry's local header, which is
            // at offset 6. That bit is the ZIP encryption flag, so locked.txt appears password
            // protected.
            zip[6] |= 1;
            // Sets the same flag in the first central directory header, found by its signature,
            // where the flag field is at offset 8.
            zip[Encoding.ASCII.GetString(zip).IndexOf("PK\x01\x02", StringComparison.Ordinal) + 8] |= 1;
            // Disinfect mode makes the engine attempt cleaning, which fails for both infected
            // entries.
            var result = Scan(zip, CleaningMode.Disinfect);

            var serializer = new DataContractSerializer(typeof(AntivirusScannerResult));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, result);
            stream.Position = 0;
            var copy = (AntivirusScannerResult)serializer.ReadObject(stream);

            // Equal ToString output shows the whole result survived serialization.
            Assert.Equal(result.ToString(), copy.ToString());
            Assert.Equal(AntivirusScanResult.Infected, copy.EngineResult);
            // Threat names are joined with semicolons, in detection order.
            Assert.Equal("Test.Virus;Test.Worm", copy.GetFoundViruses());
            Assert.True(copy.CorruptedObjectFound());
            Assert.True(copy.PasswordProtectedFound());
            Assert.Equal(new[] { "a.txt", "broken.zip" }, Names<ObjectCleaningFailedEvent>(copy));
        }

        [Fact]
        public void Management_SetMaxDepthReachesTheEngine_ReloadGivesTheNewCount_AlsoThroughTheAdapterPool()
        {
            // The same engine fills both of the manager's roles.
            var manager = new AntivirusScannerManager(_engine, _engine);
            // A pool of one manager, so the adapter works on the same engine.
            IScanner adapter = new AntivirusScannerAdapter(new ObjectsPool<IAntivirusScannerManager>(new[] { manager }));

            // Depth 0 stops at the top-level object itself, reported under the name "content".
            manager.SetMaxDepth(0);
            Assert.Equal(new[] { "content" }, Names<ScanDepthExceededEvent>(Scan(Zip(("a.txt", Bytes("x"))))));
            Assert.Equal(2, adapter.GetNumberOfRecords());
            File.AppendAllText(_signatures, "Test.Trojan=TROJAN\n");
            manager.Reload();
            // The appended line gives 3 after Reload; rewriting the file to one line and reloading
            // through the adapter gives 1, leaving only the new signature.
            Assert.Equal(3, manager.GetRecordsCount());
            File.WriteAllText(_signatures, "Test.Trojan=TROJAN\n");
            adapter.Reload();
            Assert.Equal(1, adapter.GetNumberOfRecords());
            Assert.Equal("Test.Trojan", Scan(Bytes("TROJAN")).GetFoundViruses());
        }

        [Fact]
        public void OutprocService_RegistersCompletesAnnouncesAndBlocks_CallbackErrorGoesToTheEventLogAndIsThrown()
        {
            var output = new StringWriter();
            var console = Console.Out;
            var announcedAtResolve = new List<string>();
            Console.SetOut(output);
            // Run blocks after start-up, so it runs on a background thread that cannot keep the
            // test process alive.
            var thread = new Thread(() => OutprocService.Run((container, eagerObjects) =>
            {
                container.RegisterProvider(typeof(IScanner), c =>
                {
                    // Captures the console text at the moment IScanner is resolved; the empty
                    // value expected below shows the eager object is built before start-up is
                    // announced.
                    announcedAtResolve.Add(output.ToString());
                    return new AntivirusScannerAdapter(new ObjectsPool<IAntivirusScannerManager>(new[] { new AntivirusScannerManager(_engine, _engine) }));
                });
                eagerObjects.Add(typeof(IScanner));
            })) { IsBackground = true };
            try
            {
                thread.Start();
                // Waits up to 10 seconds for the start-up announcement.
                Assert.True(SpinWait.SpinUntil(() => output.ToString().Contains("Process initialized"), 10000));
            }
            finally
            {
                // The console is restored even if the wait fails, since the console is shared by
                // the whole process.
                Console.SetOut(console);
            }
            Assert.Equal("", Assert.Single(announcedAtResolve));
            // Run is still blocking after 200 ms.
            Assert.False(thread.Join(200));

            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + _dir);
            try
            {
                // A failing registration callback makes Run rethrow the same exception and also
                // write it to the Application event log with a "Kernel: " prefix.
                Assert.Equal("no bases", Assert.Throws<InvalidOperationException>(
                    () => OutprocService.Run((container, eagerObjects) => throw new InvalidOperationException("no bases"))).Message);
                Assert.StartsWith("Kernel: System.InvalidOperationException: no bases",
                    new EventLog("Application", ".").Entries.Cast<EventLogEntry>().Last().Message);
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
            }
        }

        private sealed class Log : IComponentLogger
        {
            public readonly List<string> Messages = new List<string>();

            /// <summary>
            /// Keeps only the message text and drops the severity.
            /// </summary>
            public void Write(EventSeverity severity, string message) => Messages.Add(message);

            public void WriteInformation(string message) => Write(EventSeverity.Informational, message);

            public void WriteError(Exception exception) => Write(EventSeverity.Error, exception.ToString());
        }
    }
}
