/*
 * Writes trace output to the roller's current file through an inner FlatFileTraceListener and
 * keeps a catalog of the log files in the log directory. Construction creates the directory,
 * subscribes to the roller's AfterRoll event, opens the first file, archives when enabled, creates
 * the cleanup helper and wraps the roller's writer. Before every write the roller is asked to roll
 * if needed, and the inner listener is pointed at whatever writer the roller now holds. After each
 * roll the new file is taken out of the catalog, the previous file is added if absent, and the
 * header is written to the new file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Enterprise.Common;
using Enterprise.Common.Threading;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;

namespace Enterprise.Logging.TraceListeners
{
    public class RollingFileTraceListenerBase : TraceListener
    {
        private readonly ILogFormatter _formatter;
        private readonly object _header;
        private readonly IFileRoller _roller;
        private readonly bool _autoflush;
        /// <summary>
        /// Catalog of log files matching the configured pattern; the file being written is kept out
        /// of it.
        /// </summary>
        private readonly IFileList _fileList;
        /// <summary>
        /// Not checked for null; only the archiver receives it.
        /// </summary>
        private readonly IJobExecuter _jobExecuter;
        /// <summary>
        /// Inner listener that formats and writes entries; null until the roller holds a writer.
        /// </summary>
        private FlatFileTraceListener _wrapped;

        protected RollingFileTraceListenerBase(RollingLoggerConfiguration configuration, object header, ILogFormatter formatter, IJobExecuter jobExecuter, IFileRoller roller)
        {
            AdvancedGuard.CheckValuesNotNull(new { configuration, roller, formatter });

            // The directory must exist before the roller opens files in it; like the roller and
            // the file list, this uses the expanded path.
            Directory.CreateDirectory(EnvironmentHelper.ReplaceEnvironmentVariables(configuration.LogPath));
            
            _jobExecuter = jobExecuter;
            _roller = roller;
            _autoflush = configuration.Autoflush;
            _header = header;
            _formatter = formatter;
            _fileList = new FileList(configuration.MatchPattern, EnvironmentHelper.ReplaceEnvironmentVariables(configuration.LogPath));

            // Subscribed before Update, so the first file opened there also gets its header and
            // catalog handling.
            _roller.AfterRoll += OnAfterRoll;
            // Opens the first file now instead of at the first write.
            _roller.Update();

            if(configuration.ArchiveEnabled)
            {
                new FileArchiver(_fileList, _jobExecuter).Update();
            }

            new FileCleanuper(_fileList, configuration.TotalFileCountLimit, configuration.TotalFileSizeLimitInMb);

            // If the roller could not open a file, the wrapper stays null and writes are skipped
            // until a later roll opens one.
            TryCreateWrapped();
        }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            // Rolling runs first, so the entry lands in the file that is current at this moment.
            TryRoll();
            DoIfHasWrapped(() =>
                    {
                        _wrapped.TraceData(eventCache, source, eventType, id, data);
                        FlushIfRequired(_wrapped);
                    });
        }

        public override void Write(string message)
        {
            TryRoll();
            DoIfHasWrapped(() =>
                {
                    _wrapped.Write(message);
                    FlushIfRequired(_wrapped);
                });
        }

        public override void WriteLine(string message)
        {
            TryRoll();
            DoIfHasWrapped(() =>
                    {
                        _wrapped.WriteLine(message);
                        FlushIfRequired(_wrapped);
                    });
        }

        public override void Flush()
        {
            // Flushes only when autoflush is on; otherwise Flush does nothing.
            DoIfHasWrapped(() => FlushIfRequired(_wrapped));
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Only the inner listener is disposed here; the roller is not.
            if (disposing && _wrapped != null)
            {
                _wrapped.Dispose();
            }
        }

        private void TryCreateWrapped()
        {
            // Created once; later rolls swap its writer instead of building a new wrapper.
            if (_wrapped != null)
            {
                return;
            }

            var writer = _roller.Writer;
            if(writer != null)
            {
                _wrapped = new FlatFileTraceListener(writer) {Formatter = _formatter};
            }
        }

        private void OnAfterRoll(AfterRollEventArgs afterRollEventArgs)
        {
            // don't catalog our own logs
            var fileAndDescriptorMatch = _fileList.GetCurrentList().FirstOrDefault(desc => desc.FileFullName == afterRollEventArgs.NewFileFullName);
            // A new file whose name is already listed is removed, keeping the file being written
            // out of the catalog.
            if(fileAndDescriptorMatch != null)
            {
                _fileList.Remove(fileAndDescriptorMatch);
            }

            // On the first open there is no previous file, so nothing is added.
            if(afterRollEventArgs.PreviousFileFullName != null)
            {
                // The replaced file joins the catalog once; a name already listed is not added
                // again.
                if(!_fileList.GetCurrentList().Any(desc => desc.FileFullName.Equals(afterRollEventArgs.PreviousFileFullName)))
                {
                    _fileList.Add(new FileDescriptor(afterRollEventArgs.PreviousFileFullName));
                }
            }

            // The header starts every new file, the first one included.
            WriteHeader(afterRollEventArgs.TextWriter);
        }

        private void WriteHeader(TextWriter writer)
        {
            if (_header != null)
            {
                // The header object is written through WriteLine(object), which writes its
                // ToString text.
                writer.WriteLine(_header);
                FlushIfRequired(writer);
            }
        }

        private void TryRoll()
        {
            var writer = _roller.RollIfNecessary();
            TryCreateWrapped();

            // The wrapper is repointed on every call, even when no roll happened, so it writes to
            // the roller's current writer.
            DoIfHasWrapped(() => _wrapped.Writer = writer);
        }

        private void FlushIfRequired(TextWriter writer)
        {
            if (_autoflush)
            {
                writer.Flush();
            }
        }

        private void FlushIfRequired(TraceListener listener)
        {
            if (_autoflush)
            {
                listener.Flush();
            }
        }

        private void DoIfHasWrapped(Action action)
        {
            if (_wrapped == null)
            {
                return;
            }

            action();
        }
    }
}
