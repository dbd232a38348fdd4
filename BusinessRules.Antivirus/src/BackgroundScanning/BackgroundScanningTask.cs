/*
 * Runs one background-scanning session as a scheduled task. It writes the lower age limit, turns
 * the registry flag on and signals a reload. It then blocks until TryAbort, Dispose or the
 * stopping interval ends the wait. Finally it turns the flag off and signals again. The three
 * settings properties must be assigned before Execute runs.
 */
using System;
using System.Threading;
using Common.Registry;
using Configuration.SecurityForExchange.Antivirus;
using Enterprise.Common;
using Enterprise.Common.Scheduling;
using Enterprise.Scheduling;

namespace BusinessRules.Antivirus.BackgroundScanning
{
    public class BackgroundScanningTask : ITask, IDisposable
    {
        private readonly EventWaitHandle _waitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);

        private bool _isDisposed;
        private readonly ICurrentTimeProvider _currentTimeProvider;
        /// <summary>
        /// Minus one millisecond, which WaitOne treats as waiting without a time limit.
        /// </summary>
        private static readonly TimeSpan InfiniteTimeSpan = new TimeSpan(0, 0, 0, 0, -1);

        public BackgroundScanningTask(ICurrentTimeProvider currentTimeProvider)
        {
            AdvancedGuard.CheckValuesNotNull(currentTimeProvider);

            _currentTimeProvider = currentTimeProvider;
        }

        public IVsapiScanningSettings VsapiBackgroundScanningSettings { get; set; }
        public IVsapiBackgroundScanningLowerAgeLimitSettings VsapiBackgroundScanningLowerAgeLimitSettings { get; set; }
        public VsapiReloader VsapiReloader { get; set; }

        public void Execute(TaskStartReason taskStartReason)
        {
            BackgroundScanningRegistryUtils.WriteBackgroundScanningLowerAgeLimit(VsapiBackgroundScanningLowerAgeLimitSettings, _currentTimeProvider);

            // StoppingInterval counts hours, so 4 gives a four-hour session. When stopping is
            // disabled, the wait lasts until an abort.
            TimeSpan timeout = !VsapiBackgroundScanningSettings.EnableStopping
                                    ? InfiniteTimeSpan
                                    : new TimeSpan(VsapiBackgroundScanningSettings.StoppingInterval, 0, 0);

            // An abort of an earlier run must not end this one.
            _waitHandle.Reset();
            SetBackgroundScanningStatus(true);
            _waitHandle.WaitOne(timeout);
            // Reached after either an abort or the timeout, so the flag ends off in both cases.
            SetBackgroundScanningStatus(false);
        }

        public void TryAbort()
        {
            _waitHandle.Set();
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            // Releases an Execute that is still waiting before the handle is disposed.
            TryAbort();

            _waitHandle.Dispose();
        }

        private void SetBackgroundScanningStatus(bool enabled)
        {
            BackgroundScanningRegistryUtils.WriteBackgroundScanningFlag(enabled);
            VsapiReloader.SignalReloadNeeded();
        }
    }
}
