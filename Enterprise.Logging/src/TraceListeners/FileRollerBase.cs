/*
 * Owns the current log file writer and decides when to replace it, leaving subclasses to say
 * whether rolling is on, when the next time roll falls and whether a timestamp has reached it.
 * RollIfNecessary opens a file when none is open and otherwise rolls once the file exceeds its
 * size limit or the subclass reports a time roll. A successful roll closes the old writer,
 * recomputes NextRollTime and raises AfterRoll with the new writer and both file names. If no new
 * file can be opened, the old writer stays in use.
 */
using System;
using System.IO;
using Enterprise.Common;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;

namespace Enterprise.Logging.TraceListeners
{
    public abstract class FileRollerBase : IFileRoller
    {
        /// <summary>
        /// LogPath with environment variables expanded once, at construction.
        /// </summary>
        private readonly string _absolutePath;
        private readonly FileRollerConfigurationBase _configuration;
        /// <summary>
        /// UTF-8 with a byte order mark, used for every file this roller opens.
        /// </summary>
        private readonly System.Text.Encoding _encoding;

        protected FileRollerBase(FileRollerConfigurationBase configuration, ICurrentTimeProvider currentTimeProvider, IPathInfoProvider pathInfoProvider)
        {
            AdvancedGuard.CheckValuesNotNull(new { currentTimeProvider, pathInfoProvider, configuration });

            _encoding = new System.Text.UTF8Encoding(true);
            _configuration = configuration;
            CurrentTimeProvider = currentTimeProvider;
            PathInfoProvider = pathInfoProvider;
            _absolutePath = EnvironmentHelper.ReplaceEnvironmentVariables(configuration.LogPath);
        }

        /// <summary>
        /// Set only while a writer exists, so it keeps DateTime.MinValue until the first file
        /// opens.
        /// </summary>
        protected DateTime NextRollTime { get; private set; }
        protected IPathInfoProvider PathInfoProvider { get; private set; }
        protected ICurrentTimeProvider CurrentTimeProvider { get; private set; }

        /// <summary>
        /// Starts with a no-op handler so it can be raised without a null check.
        /// </summary>
        public event Action<AfterRollEventArgs> AfterRoll = Actions.DoNothing;

        public StreamWriter Writer
        {
            get { return TallyKeepingFileStreamWriter; }
        }

        public void Update()
        {
            // Recomputes the roll time for an open writer, then forces a roll at the current time,
            // which also opens the first file when none is open.
            UpdateRollingInformation();
            PerformRoll(CurrentTimeProvider.GetCurrentLocalTime());
        }

        public StreamWriter RollIfNecessary()
        {
            var timestamp = CurrentTimeProvider.GetCurrentLocalTime();

            // With no writer yet, a file is opened without any size or time checks.
            if (TallyKeepingFileStreamWriter == null)
            {
                PerformRoll(timestamp);
            }
            else
            {
                // When rolling is off, the open file is kept whatever its size or age.
                if (!IsRollEnabled())
                {
                    return TallyKeepingFileStreamWriter;
                }

                // Either condition causes a single roll for this call; the size check runs first.
                if (CheckIsSizeRollNecessary() || CheckIsTimeRollNecessary(timestamp))
                {
                    PerformRoll(timestamp);
                }
            }
            return TallyKeepingFileStreamWriter;
        }

        protected FileStream GetCurrentFile()
        {
            if (TallyKeepingFileStreamWriter == null)
            {
                return null;
            }

            return (FileStream) TallyKeepingFileStreamWriter.BaseStream;
        }

        private RollingFlatFileTraceListener.TallyKeepingFileStreamWriter TallyKeepingFileStreamWriter { get; set; }

        protected abstract bool IsRollEnabled();
        protected abstract DateTime CalculateNextRollDate();
        protected abstract bool CheckIsTimeRollNecessary(DateTime timestamp);

        private void OnAfterRoll(AfterRollEventArgs args)
        {
            UpdateRollingInformation();
            AfterRoll(args);
        }

        private void PerformRoll(DateTime timestamp)
        {
            // Taken before the writer is replaced, because afterwards the current file is the new
            // one.
            var previousFileName = GetCurrentFile() == null ? null : GetCurrentFile().Name;

            var previous = TallyKeepingFileStreamWriter;
            // A null result means no file could be opened; the previous writer is then restored
            // and no event is raised.
            TallyKeepingFileStreamWriter = FileRollerHelpers.TryOpen(_absolutePath, _configuration.NamingPattern, _configuration.LogExtension, timestamp, _encoding);
            if (TallyKeepingFileStreamWriter == null)
            {
                TallyKeepingFileStreamWriter = previous;
                return;
            }

            if(previous != null)
            {
                // The old writer is closed only after the new one opened, so a writer is available
                // at every point.
                previous.Close();
            }
            
            // OnAfterRoll refreshes NextRollTime before raising the event, so handlers already see
            // the new schedule.
            OnAfterRoll(new AfterRollEventArgs(TallyKeepingFileStreamWriter, GetCurrentFile().Name, previousFileName));
        }

        private void UpdateRollingInformation()
        {
            // Before any file is open there is nothing to schedule.
            if (TallyKeepingFileStreamWriter == null)
            {
                return;
            }

            NextRollTime = CalculateNextRollDate();
        }

        private bool CheckIsSizeRollNecessary()
        {
            Guard.CheckInvariant(TallyKeepingFileStreamWriter != null, "TallyKeepingFileStreamWriter != null");

            // A limit of zero or less turns size rolls off; a limit of 10 KB rolls once the
            // writer's tally exceeds 10 * 1024 = 10240.
            return _configuration.FileSizeLimitInKb > 0 &&
                   TallyKeepingFileStreamWriter.Tally > (_configuration.FileSizeLimitInKb*1024L);
        }
    }
}
