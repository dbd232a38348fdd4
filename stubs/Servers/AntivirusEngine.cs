// Stand-in for the antivirus engine (its scanning core and its signature bases), behind the
// project's own facade IAntivirusEngineFacade and the updater's IScanner. Not a real engine.
// Signature list: signatures.txt in the program's folder (or the path given), one signature a line,
// "Name=text to find": the name is the virus name, the text is searched for (as UTF-8 bytes) in
// the content. Blank lines are ignored; the record count is the number of signature lines; Reload
// re-reads the file. A missing file or a line without name or text makes the bases invalid: every
// scan then throws InvalidBasesException.
// Scanning: the store object is named "content" and lies at depth 0. With HeuristicArchivesScanning
// in the scanning mode a zip is unpacked, unless it lies at the maximum depth (SetMaxDepth) or
// deeper, which raises ScanDepthExceeded; its entries lie one deeper and are named relative to
// the object ("inner", in a nested zip "a.zip/inner"). Each object raises ObjectScanningStarted
// first (a handler's SkipObject skips it). A zip that fails to open is corrupted; an entry
// flagged encrypted (made with a password) is password protected; an entry whose data fails to
// unpack raises ErrorOccured. Content not unpacked is searched for the
// signatures: ThreatDetected with the name, else ObjectFoundToBeClean. Cleaning: Simulate reports
// only; Disinfect cannot cure (Incurable, ObjectCleaningFailed); Delete raises ObjectDeleted and
// empties the whole store object. Result: Infected when a threat remains, else NoVirus when
// emptied, else PasswordProtected, Corrupted, Error, Ok. A scan taking its time-out or longer (a
// zero time-out always) throws AntivirusEngineException 0x8004025F; an unknown cleaning mode
// throws it with 0x80070057.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Enterprise.Common;
using Enterprise.ObjectStore;
using Enterprise.Scanning.Antivirus;
using Scanning.Antivirus.Engine;
using Scanning.Antivirus.Engine.Interop;
using Updater.BusinessRules.Interfaces;

namespace Stubs.Servers
{
    public sealed class AntivirusEngine : IAntivirusEngineFacade, IScanner
    {
        public const string SignaturesFileName = "signatures.txt";
        public const string ContentObjectName = "content";
        public const uint TimeoutErrorCode = 0x8004025F;
        public const uint InvalidArgumentErrorCode = 0x80070057;
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        private volatile KeyValuePair<string, string>[] _signatures;
        private volatile int _maxDepth = int.MaxValue;

        public AntivirusEngine()
            : this(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SignaturesFileName))
        {
        }

        public AntivirusEngine(string signaturesPath)
        {
            Guard.CheckNotEmpty(signaturesPath, "signaturesPath");

            SignaturesPath = signaturesPath;
            Reload();
        }

        public string SignaturesPath { get; private set; }

        public IAntivirusScanningTask CreateScanTask(IStoreObject storeObject, TimeSpan timeOut, CleaningMode cleaningMode, ScanningMode scanningMode)
        {
            Guard.CheckNotNull(storeObject, "storeObject");

            return new ScanTask(this, storeObject, timeOut, cleaningMode, scanningMode);
        }

        public void SetMaxDepth(int maxDepth)
        {
            _maxDepth = maxDepth;
        }

        public void Reload()
        {
            var lines = File.Exists(SignaturesPath)
                ? File.ReadAllLines(SignaturesPath).Where(line => line.Trim().Length > 0).Select(line => line.Split(new[] { '=' }, 2)).ToArray()
                : null;
            _signatures = lines != null && lines.All(parts => parts.Length == 2 && parts[0].Trim().Length > 0 && parts[1].Length > 0)
                ? lines.Select(parts => new KeyValuePair<string, string>(parts[0].Trim(), Latin1.GetString(Encoding.UTF8.GetBytes(parts[1])))).ToArray()
                : null;
        }

        public int GetNumberOfRecords()
        {
            var signatures = _signatures;
            return signatures == null ? 0 : signatures.Length;
        }

        private sealed class ScanTask : IAntivirusScanningTask
        {
            private readonly AntivirusEngine _engine;
            private readonly IStoreObject _storeObject;
            private readonly TimeSpan _timeOut;
            private readonly CleaningMode _cleaningMode;
            private readonly ScanningMode _scanningMode;
            private readonly Stopwatch _stopwatch = new Stopwatch();
            private KeyValuePair<string, string>[] _signatures;
            private bool _infected, _deleted, _passwordProtected, _corrupted, _failed;

            public ScanTask(AntivirusEngine engine, IStoreObject storeObject, TimeSpan timeOut, CleaningMode cleaningMode, ScanningMode scanningMode)
            {
                _engine = engine;
                _storeObject = storeObject;
                _timeOut = timeOut;
                _cleaningMode = cleaningMode;
                _scanningMode = scanningMode;
            }

            public event EventHandler<ScanEventArgs> ObjectScanningStarted;
            public event EventHandler<OverloadedScanEventArgs<int>> ErrorOccured;
            public event EventHandler<ScanEventArgs> ScanDepthExceeded;
            public event EventHandler<ScanEventArgs> ObjectCleaningFailed;
            public event EventHandler<ScanEventArgs> ObjectDeleted;
            public event EventHandler<ScanEventArgs> ObjectDisinfected;
            public event EventHandler<ScanEventArgs> ObjectFoundToBeClean;
            public event EventHandler<ScanEventArgs> ObjectFoundToBeMailbase;
            public event EventHandler<OverloadedScanEventArgs<int>> ObjectNewSize;
            public event EventHandler<OverloadedScanEventArgs<string>> ObjectFoundToBePacked;
            public event EventHandler<OverloadedScanEventArgs<string>> ObjectFoundToBeArchived;
            public event EventHandler<ScanEventArgs> ObjectFoundToBeCorrupted;
            public event EventHandler<ScanEventArgs> ObjectFoundToBeEncrypted;
            public event EventHandler<ScanEventArgs> ObjectFoundToBePasswordProtected;
            public event EventHandler<OverloadedScanEventArgs<CurabilityVerdict>> CurabitityVerdict;
            public event EventHandler<ThreatDetectedEventArgs> ThreatDetected;
            public event EventHandler<ThreatDetectedEventArgs> ThreatSuspected;

            public ScanResult Scan()
            {
                _stopwatch.Start();
                _signatures = _engine._signatures;
                if (_signatures == null)
                {
                    throw new InvalidBasesException("The signature list " + _engine.SignaturesPath + " is missing or damaged");
                }
                if (!Enum.IsDefined(typeof(CleaningMode), _cleaningMode))
                {
                    throw new AntivirusEngineException("Unknown cleaning mode " + _cleaningMode, InvalidArgumentErrorCode);
                }

                var content = new MemoryStream();
                var buffer = new byte[81920];
                _storeObject.Seek(0, SeekOrigin.Begin);
                for (int read; (read = _storeObject.Read(buffer, 0, buffer.Length)) > 0;)
                {
                    content.Write(buffer, 0, read);
                }
                ScanObject(ContentObjectName, content.ToArray(), 0);
                if (_deleted)
                {
                    _storeObject.SetSize(0);
                }

                return _infected ? ScanResult.Infected : _deleted ? ScanResult.NoVirus : _passwordProtected ? ScanResult.PasswordProtected
                    : _corrupted ? ScanResult.Corrupted : _failed ? ScanResult.Error : ScanResult.Ok;
            }

            private void ScanObject(string name, byte[] content, int depth)
            {
                if (Raise(ObjectScanningStarted, new ScanEventArgs(name)).ResponseType == ScanEventResponseType.SkipObject)
                {
                    return;
                }
                var isZip = content.Length >= 4 && BitConverter.ToUInt32(content, 0) == 0x04034b50;
                if (isZip && (_scanningMode & ScanningMode.HeuristicArchivesScanning) != 0 && depth >= _engine._maxDepth)
                {
                    Raise(ScanDepthExceeded, new ScanEventArgs(name));
                }
                else if (isZip && (_scanningMode & ScanningMode.HeuristicArchivesScanning) != 0 && ScanZip(name, content, depth))
                {
                    return;
                }
                SearchSignatures(name, content);
                if (_stopwatch.Elapsed >= _timeOut)
                {
                    throw new AntivirusEngineException("The scan took longer than its time-out " + _timeOut, TimeoutErrorCode);
                }
            }

            /// <summary>
            /// Scans the entries; false when the zip cannot be opened (it is corrupted).
            /// </summary>
            private bool ScanZip(string name, byte[] content, int depth)
            {
                ZipArchive archive;
                try
                {
                    archive = new ZipArchive(new MemoryStream(content), ZipArchiveMode.Read);
                }
                catch (InvalidDataException)
                {
                    _corrupted = true;
                    Raise(ObjectFoundToBeCorrupted, new ScanEventArgs(name));
                    return false;
                }
                using (archive)
                {
                    Raise(ObjectFoundToBeArchived, new OverloadedScanEventArgs<string>(name, "ZIP"));
                    var encrypted = GetEncryptedFlags(content);
                    var entries = archive.Entries.ToList();
                    for (var index = 0; index < entries.Count; index++)
                    {
                        var entryName = depth == 0 ? entries[index].FullName : name + "/" + entries[index].FullName;
                        if (entries[index].Name.Length == 0)
                        {
                            continue;
                        }
                        if (index < encrypted.Count && encrypted[index])
                        {
                            _passwordProtected = true;
                            Raise(ObjectFoundToBeEncrypted, new ScanEventArgs(entryName));
                            Raise(ObjectFoundToBePasswordProtected, new ScanEventArgs(entryName));
                            continue;
                        }
                        var entryContent = new MemoryStream();
                        try
                        {
                            using (var stream = entries[index].Open())
                                stream.CopyTo(entryContent);
                        }
                        catch (Exception exception) when (exception is InvalidDataException || exception is IOException)
                        {
                            _failed = true;
                            Raise(ErrorOccured, new OverloadedScanEventArgs<int>(entryName, exception.HResult));
                            continue;
                        }
                        ScanObject(entryName, entryContent.ToArray(), depth + 1);
                    }
                }
                return true;
            }

            private void SearchSignatures(string name, byte[] content)
            {
                var text = Latin1.GetString(content);
                var found = _signatures.FirstOrDefault(signature => text.IndexOf(signature.Value, StringComparison.Ordinal) >= 0);
                if (found.Key == null)
                {
                    Raise(ObjectFoundToBeClean, new ScanEventArgs(name));
                    return;
                }
                Raise(ThreatDetected, new ThreatDetectedEventArgs(name, found.Key, DetectType.Virus, DetectDanger.High));
                if (_cleaningMode == CleaningMode.Delete)
                {
                    _deleted = true;
                    Raise(ObjectDeleted, new ScanEventArgs(name));
                    return;
                }
                _infected = true;
                if (_cleaningMode == CleaningMode.Disinfect)
                {
                    Raise(CurabitityVerdict, new OverloadedScanEventArgs<CurabilityVerdict>(name, CurabilityVerdict.Incurable));
                    Raise(ObjectCleaningFailed, new ScanEventArgs(name));
                }
            }

            /// <summary>
            /// Whether each entry, in central directory order, has general purpose flag bit 0
            /// (encrypted) set.
            /// </summary>
            private static List<bool> GetEncryptedFlags(byte[] zip)
            {
                var flags = new List<bool>();
                var end = zip.Length - 22;
                while (end >= 0 && BitConverter.ToUInt32(zip, end) != 0x06054b50)
                {
                    end--;
                }
                if (end < 0)
                {
                    return flags;
                }
                var position = (int)BitConverter.ToUInt32(zip, end + 16);
                for (int count = BitConverter.ToUInt16(zip, end + 10); count > 0 && position + 46 <= zip.Length; count--)
                {
                    flags.Add((BitConverter.ToUInt16(zip, position + 8) & 1) != 0);
                    position += 46 + BitConverter.ToUInt16(zip, position + 28) + BitConverter.ToUInt16(zip, position + 30) + BitConverter.ToUInt16(zip, position + 32);
                }
                return flags;
            }

            private TArgs Raise<TArgs>(EventHandler<TArgs> handler, TArgs args) where TArgs : ScanEventArgs
            {
                if (handler != null)
                {
                    handler(this, args);
                }
                return args;
            }
        }
    }
}
