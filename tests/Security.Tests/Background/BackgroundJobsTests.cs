/*
 * Tests the background scanning schedule, the scan job's VSAPI registry flags, the two-way sync of
 * the VSAPI settings, per-store protection values and the reload on a new bases version. All of
 * them share the LocalMachine key VsapiRegistry.VirusScanKey: the constructor records which part
 * of its path is missing or which of the three test values already exist, and Dispose deletes or
 * restores exactly that. Each test builds an InMemoryConfigurationService with NewConfiguration,
 * starts BackgroundScanningAndStoresProtection on it with Start, changes subsets through Save or
 * Set, and then reads the registry to see what the jobs wrote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BusinessRules.Antivirus;
using BusinessRules.Antivirus.BackgroundScanning;
using Common.Registry;
using Configuration.SecurityForExchange.Antivirus;
using Configuration.SecurityForExchange.ExchangeServer;
using Enterprise.Common;
using Enterprise.Common.Scheduling;
using Enterprise.Common.Threading;
using Enterprise.Configuration.ClientHolder.Helpers;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Scheduling.Configuration;
using Microsoft.Win32;
using Stubs.Servers;
using Xunit;

namespace Security.Tests.Background
{
    /// <summary>
    /// These jobs write the VSAPI registry values of LocalMachine; each test puts back what it found.
    /// </summary>
    public class BackgroundJobsTests : IDisposable
    {
        /// <summary>
        /// Passed to ExchangeServerContext and to the per-store registry calls, so the store values
        /// land under a key whose name is VirusScanKey with "VirusScan" replaced by this name,
        /// which Dispose deletes.
        /// </summary>
        private const string Server = "BackgroundJobsTestServer";
        private const string AgeLimit = "BackgroundScanningLowerAgeLimit";
        /// <summary>
        /// Only these three values are saved and restored; anything else the jobs write under
        /// VirusScanKey is left in place when the key existed before the test.
        /// </summary>
        private static readonly string[] VirusScanValueNames = { VsapiRegistry.BackgroundScanning, VsapiRegistry.ReloadNow, AgeLimit };
        /// <summary>
        /// The shortest prefix of the VirusScanKey path that did not exist when the test began, or
        /// null when the whole key existed.
        /// </summary>
        private readonly string _createdKey;
        /// <summary>
        /// Keeps each value's kind as well as its data, so a QWord is restored as a QWord and not
        /// as a DWord.
        /// </summary>
        private readonly Dictionary<string, Tuple<object, RegistryValueKind>> _savedValues = new Dictionary<string, Tuple<object, RegistryValueKind>>();

        public BackgroundJobsTests()
        {
            // Opens longer and longer prefixes until one is missing. For a path "A\B\C" where only
            // "A" exists, count 1 opens "A", which leaves _createdKey null; count 2 fails to open
            // "A\B", which sets _createdKey to "A\B" and ends the loop.
            var parts = VsapiRegistry.VirusScanKey.Split('\\');
            for (int count = 1; count <= parts.Length && _createdKey == null; count++)
                using (var key = Registry.LocalMachine.OpenSubKey(string.Join("\\", parts, 0, count)))
                    _createdKey = key == null ? string.Join("\\", parts, 0, count) : null;
            // A value that is absent here is left out of _savedValues, so Dispose deletes it
            // instead of restoring it.
            if (_createdKey == null)
                using (var key = Registry.LocalMachine.OpenSubKey(VsapiRegistry.VirusScanKey))
                    foreach (var name in key.GetValueNames().Intersect(VirusScanValueNames))
                        _savedValues[name] = Tuple.Create(key.GetValue(name), key.GetValueKind(name));
        }

        public void Dispose()
        {
            // The final false makes a missing per-store key no error.
            Registry.LocalMachine.DeleteSubKeyTree(VsapiRegistry.VirusScanKey.Replace("VirusScan", Server), false);
            if (_createdKey != null)
            {
                // Deleting the topmost key that the test created removes everything beneath it, so
                // there is nothing left to restore.
                Registry.LocalMachine.DeleteSubKeyTree(_createdKey, false);
                return;
            }
            using (var key = Registry.LocalMachine.OpenSubKey(VsapiRegistry.VirusScanKey, true))
                foreach (var name in VirusScanValueNames)
                    if (_savedValues.ContainsKey(name))
                        key.SetValue(name, _savedValues[name].Item1, _savedValues[name].Item2);
                    else
                        key.DeleteValue(name, false);
        }

        /// <summary>
        /// A single object serves all three schedule kinds by returning itself from each property,
        /// with Thursday as the only selected day and day 31 for the monthly run. When Type is left
        /// unset, the provider yields no task schedule.
        /// </summary>
        private sealed class Schedule : IVsapiBackgroundScanningScheduleSettings, IEveryDaySchedule, ISelectedDaysSchedule, IMonthlySchedule
        {
            public BackgroundScanningScheduleType Type { get; set; }
            public TimeSpan StartTime { get; set; }
            public IEnumerable<DayOfWeek> Days { get { return new[] { DayOfWeek.Thursday }; } }
            public int DayOfMonth { get { return 31; } }
            public IEveryDaySchedule EveryDaySchedule { get { return this; } }
            public ISelectedDaysSchedule SelectedDaysSchedule { get { return this; } }
            public IMonthlySchedule MonthlySchedule { get { return this; } }
        }

        private sealed class Bases : IVsapiVersionSettings
        {
            public string Version { get; set; }
        }

        /// <summary>
        /// RegistryKey.GetValue returns a boxed int for a DWord and a boxed long for a QWord, so
        /// the asserts compare with 0, 1 or 0L to match.
        /// </summary>
        private static object VirusScanValue(string name)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(VsapiRegistry.VirusScanKey))
                return key.GetValue(name);
        }

        private static void SetVirusScanValue(string name, object value)
        {
            // CreateSubKey creates any missing part of the path, which the recorded _createdKey
            // then removes. The kind follows the boxed type: a long becomes a QWord and anything
            // else a DWord.
            using (var key = Registry.LocalMachine.CreateSubKey(VsapiRegistry.VirusScanKey))
                key.SetValue(name, value, value is long ? RegistryValueKind.QWord : RegistryValueKind.DWord);
        }

        private static object StoreValue(IExchangeStore store)
        {
            // Reads the store's enabled value under this test's server name, not under the
            // machine's.
            return ExchangeStoreRegistryUtils.GetVirusScanEnabledValue(store.StoreGuid, store.StoreType, Server);
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls for up to ten seconds and fails the test if the condition never holds.
            Assert.True(SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(10)));
        }

        private static InMemoryConfigurationService NewConfiguration(params IExchangeStore[] stores)
        {
            // Store protection reads both subsets, so a test that passes no stores still gets an
            // empty store list and an empty StoreStates dictionary.
            return new InMemoryConfigurationService()
                .Set<IStoragesSubset, IEnumerable<IExchangeStore>>(s => s.Stores, stores)
                .Set<IGlobalExchangeStoreStates, IDictionary<Guid, bool>>(s => s.StoreStates, new Dictionary<Guid, bool>());
        }

        private static BackgroundScanningAndStoresProtection Start(InMemoryConfigurationService configuration,
                                                                   IDelayedJobExecuter executer)
        {
            // The same in-memory service is both arguments. The 200 ms span is the one the scan
            // test outlasts with its 300 ms sleep, to show the scan flag stays set.
            return new BackgroundScanningAndStoresProtection(configuration, configuration, new ExchangeServerContext(Server),
                                                             executer, new CurrentTimeProvider(), TimeSpan.FromMilliseconds(200));
        }

        [Fact]
        public void ScheduleProvider_GivesNextRunOfEachKind_NoneWhenDisabled_ThrowsOnUnknownKind()
        {
            var provider = new ScheduleProvider { SchedulerTaskId = "scan" };
            int updates = 0;
            provider.Updated += () => updates++;
            // Thursday 10:00 on the first day of a 29-day February, with every schedule starting
            // at 09:00.
            var thursday = new DateTime(2024, 2, 1, 10, 0, 0);
            Func<BackgroundScanningScheduleType, TimeSpan> nextRun = type =>
                {
                    provider.ScheduleSettings = new Schedule { Type = type, StartTime = TimeSpan.FromHours(9) };
                    return provider.TaskSchedules.Single().DelayCalculator.CalculateDelay(thursday);
                };

            // Every day: the next 09:00 is tomorrow, 23 hours away.
            Assert.Equal(TimeSpan.FromHours(23), nextRun(BackgroundScanningScheduleType.EveryDay));
            // Only Thursday is selected, so today's 09:00 is past and the run falls on next
            // Thursday: 6 days and 23 hours.
            Assert.Equal(new TimeSpan(6, 23, 0, 0), nextRun(BackgroundScanningScheduleType.SelectedDays));
            // Day 31 does not exist in this February, so the run falls on its last day, the 29th,
            // at 09:00. That is 28 days minus one hour, i.e. 27 days 23 hours.
            Assert.Equal(new TimeSpan(27, 23, 0, 0), nextRun(BackgroundScanningScheduleType.Monthly));
            provider.ScheduleSettings = new Schedule();
            Assert.Empty(provider.TaskSchedules);
            Assert.Throws<NotSupportedException>(() => provider.ScheduleSettings = new Schedule { Type = (BackgroundScanningScheduleType)9 });
            // Three settings from nextRun plus the empty schedule give 4; the unknown kind throws
            // before Updated is raised.
            Assert.Equal(4, updates);
        }

        [Fact]
        public void BackgroundScan_RunsOnSchedule_KeepsFlagUntilAborted_AndResumesOnStart()
        {
            var configuration = NewConfiguration()
                .Set<IVsapiBackgroundScanningLowerAgeLimitSettings, bool>(s => s.Enabled, true)
                .Set<IVsapiBackgroundScanningLowerAgeLimitSettings, int>(s => s.DayCount, 7);
            using (var executer = new DelayedJobExecuter())
            {
                using (Start(configuration, executer))
                {
                    // Both values are cleared first, so the WaitFor below can only pass on values
                    // the scan itself writes.
                    SetVirusScanValue(VsapiRegistry.ReloadNow, 0);
                    SetVirusScanValue(AgeLimit, 0L);
                    // Starts two seconds from now, wrapped by one day's ticks so the time stays
                    // valid near midnight: 23:59:59 becomes 00:00:01.
                    configuration.Save(new Schedule { Type = BackgroundScanningScheduleType.EveryDay,
                        StartTime = TimeSpan.FromTicks((DateTime.Now.TimeOfDay.Ticks + 2 * TimeSpan.TicksPerSecond) % TimeSpan.TicksPerDay) });
                    WaitFor(() => Equals(VirusScanValue(VsapiRegistry.BackgroundScanning), 1) && Equals(VirusScanValue(VsapiRegistry.ReloadNow), 1));
                    // The lower age limit is stored as a FILETIME that lies 7 days before now,
                    // within a minute of slack.
                    Assert.InRange(DateTime.FromFileTime((long)VirusScanValue(AgeLimit)), DateTime.Now.AddDays(-7).AddMinutes(-1), DateTime.Now.AddDays(-7));
                    Thread.Sleep(300);
                    Assert.Equal(1, VirusScanValue(VsapiRegistry.BackgroundScanning));
                    // Cleared again, so the ReloadNow of 1 checked after disposal comes from the
                    // stop.
                    SetVirusScanValue(VsapiRegistry.ReloadNow, 0);
                }
                // Disposing the protection aborts the running scan, which clears the scan flag and
                // asks VSAPI to reload.
                Assert.Equal(0, VirusScanValue(VsapiRegistry.BackgroundScanning));
                Assert.Equal(1, VirusScanValue(VsapiRegistry.ReloadNow));

                // With scheduling off and the flag left at 1 as if a scan had been cut short, a
                // new start alone must trigger the reload; after disposal the flag is 0.
                configuration.Save(new Schedule());
                SetVirusScanValue(VsapiRegistry.BackgroundScanning, 1);
                SetVirusScanValue(VsapiRegistry.ReloadNow, 0);
                using (Start(configuration, executer))
                    WaitFor(() => Equals(VirusScanValue(VsapiRegistry.ReloadNow), 1));
                Assert.Equal(0, VirusScanValue(VsapiRegistry.BackgroundScanning));
            }
        }

        [Fact]
        public void BackgroundScanningTask_EndsWhenStoppingIntervalPassed_AgeLimitIsFileTimeZeroWhenOff()
        {
            // With stopping enabled and no interval set, a manual run returns at once. The age
            // limit settings are off, so the limit is written as a FILETIME of zero.
            var configuration = NewConfiguration().Set<IVsapiScanningSettings, bool>(s => s.EnableStopping, true);
            var task = new BackgroundScanningTask(new CurrentTimeProvider())
                {
                    VsapiReloader = new VsapiReloader(),
                    VsapiBackgroundScanningSettings = configuration.Load<IVsapiScanningSettings>(),
                    VsapiBackgroundScanningLowerAgeLimitSettings = configuration.Load<IVsapiBackgroundScanningLowerAgeLimitSettings>()
                };

            task.Execute(TaskStartReason.Manual);

            Assert.Equal(0, VirusScanValue(VsapiRegistry.BackgroundScanning));
            Assert.Equal(0L, VirusScanValue(AgeLimit));

            configuration.Set<IVsapiScanningSettings, bool>(s => s.EnableStopping, false);
            // With stopping off, the run blocks until aborted. The second pass shows that a
            // previous abort does not stop the task from running or from being aborted again.
            for (int run = 0; run < 2; run++)
            {
                var thread = new Thread(() => task.Execute(TaskStartReason.Scheduled));
                thread.Start();
                // Runs until aborted, the second run too, after the first one's abort.
                Assert.False(thread.Join(300));
                task.TryAbort();
                Assert.True(thread.Join(10000));
            }
        }

        [Fact]
        public void VsapiFlags_FollowWhicheverSideChanged_SavingOnlyOnADifference()
        {
            var configuration = NewConfiguration();
            // Counts the update events on each side. One save per side comes from the test and one
            // from the sync.
            int registrySaves = 0, configurationSaves = 0;
            configuration.SubscribeToSubsetUpdatedEvent<IVsapiSubset>(() => registrySaves++);
            configuration.SubscribeToSubsetUpdatedEvent<IVsapiScanningSettings>(() => configurationSaves++);
            using (var executer = new DelayedJobExecuter())
            using (Start(configuration, executer))
            {
                var registry = configuration.Load<IVsapiSubset>();
                registry.Enabled = true;
                configuration.Save(registry);
                // A save on the registry side is copied into the configuration settings.
                Assert.True(configuration.Load<IVsapiScanningSettings>().Enabled);

                var settings = configuration.Load<IVsapiScanningSettings>();
                settings.BackgroundScanningAttachmentMessagesOnly = true;
                configuration.Save(settings);
                // A save on the settings side is copied back into the registry subset.
                Assert.True(configuration.Load<IVsapiSubset>().BackgroundScanningAttachmentMessagesOnly);
            }
            // Two saves per side mean that the copied value, now equal on both sides, does not
            // cause another save back.
            Assert.Equal(2, registrySaves);
            Assert.Equal(2, configurationSaves);
        }

        [Fact]
        public void StoreProtection_WritesEachStoreFromGlobalStates_ReloadsOnlyOnChange_AndRepeats()
        {
            var mailbox = new ExchangeStore(Guid.NewGuid(), ExchangeStoreType.Private);
            var publicStore = new ExchangeStore(Guid.NewGuid(), ExchangeStoreType.Public);
            var configuration = NewConfiguration(mailbox);
            var states = configuration.Load<IGlobalExchangeStoreStates>();
            // A state for a store that is not configured, which the first pass removes.
            states.StoreStates.Add(Guid.NewGuid(), false);
            SetVirusScanValue(VsapiRegistry.ReloadNow, 0);
            var timer = new ManualTimer();
            // ManualTimer runs the repeating pass only when the test calls Fire.
            using (Start(configuration, timer))
            {
                // At start the states are reduced to the configured stores, the mailbox's value is
                // written as 1, and this first write asks VSAPI to reload.
                Assert.Equal(new[] { mailbox.StoreGuid }, states.StoreStates.Keys);
                Assert.Equal(1, StoreValue(mailbox));
                Assert.Equal(1, VirusScanValue(VsapiRegistry.ReloadNow));

                configuration.Set<IStoragesSubset, IEnumerable<IExchangeStore>>(s => s.Stores, new[] { mailbox, publicStore });
                configuration.Save(configuration.Load<IStoragesSubset>());
                SetVirusScanValue(VsapiRegistry.ReloadNow, 0);
                states.StoreStates[publicStore.StoreGuid] = false;
                configuration.Save(states);
                // A store added through the storage subset and switched off in the global states
                // is written as 0, again with a reload.
                Assert.Equal(0, StoreValue(publicStore));
                Assert.Equal(1, VirusScanValue(VsapiRegistry.ReloadNow));

                SetVirusScanValue(VsapiRegistry.ReloadNow, 0);
                configuration.Save(states);
                // Saving unchanged states writes nothing new, so no reload is requested.
                Assert.Equal(0, VirusScanValue(VsapiRegistry.ReloadNow));

                // The registry is changed behind the job's back; the next timed pass writes it
                // again from the global state.
                ExchangeStoreRegistryUtils.TrySetVirusScanEnabledValue(mailbox.StoreGuid, mailbox.StoreType, Server, false);
                timer.Fire();
                Assert.Equal(1, StoreValue(mailbox));

                // Select is lazy, so the exception comes only when the next pass enumerates the
                // stores, and it propagates out of Fire.
                configuration.Set<IStoragesSubset, IEnumerable<IExchangeStore>>(s => s.Stores,
                    new[] { mailbox }.Select<IExchangeStore, IExchangeStore>(store => throw new InvalidOperationException("The storage settings cannot be read.")));
                Assert.Throws<InvalidOperationException>(() => timer.Fire());
                configuration.Set<IStoragesSubset, IEnumerable<IExchangeStore>>(s => s.Stores, new[] { mailbox, publicStore });
                ExchangeStoreRegistryUtils.TrySetVirusScanEnabledValue(mailbox.StoreGuid, mailbox.StoreType, Server, false);
                // Fire clears the pending job before calling it, so this second Fire works only
                // because the failing pass scheduled its next run anyway.
                timer.Fire();
                Assert.Equal(1, StoreValue(mailbox));
            }
        }

        /// <summary>
        /// The resynchronization timer, fired by the test, so no pass runs between a test's steps.
        /// </summary>
        private sealed class ManualTimer : IDelayedJobExecuter
        {
            /// <summary>
            /// Holds only the most recently added job; each AddDelayedJob replaces it and ignores
            /// the delay.
            /// </summary>
            private Action _due;

            public ICancelableDelayedJob AddDelayedJob(TimeSpan delay, Action action)
            {
                _due = action;
                return null;
            }

            public void Fire()
            {
                var due = _due;
                // Cleared before the call, so a job that schedules itself again installs its next
                // run instead of having it wiped out afterwards.
                _due = null;
                due();
            }
        }

        [Fact]
        public void NewBasesVersion_ReloadsVsapi_FirstSettingsAndSameVersionDoNot()
        {
            var configuration = NewConfiguration();
            // The version saved before the start is the first one seen, and it must not reload
            // VSAPI.
            configuration.Save(new Bases { Version = "1" });
            SetVirusScanValue(VsapiRegistry.ReloadNow, 0);
            using (var executer = new DelayedJobExecuter())
            using (Start(configuration, executer))
            {
                // Saving the same version again requests no reload; a new version does.
                configuration.Save(new Bases { Version = "1" });
                Assert.Equal(0, VirusScanValue(VsapiRegistry.ReloadNow));
                configuration.Save(new Bases { Version = "2" });
                Assert.Equal(1, VirusScanValue(VsapiRegistry.ReloadNow));
            }
        }
    }
}
