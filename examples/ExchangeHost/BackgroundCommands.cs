/*
 * Two console commands drive BackgroundScanningAndStoresProtection against an in-memory
 * configuration and the local machine's registry, and print the VSAPI values found there. Each
 * command builds its settings with NewConfiguration, starts the component through Start with a
 * DelayedJobExecuter, and reads values back through the Print helpers. Each command disposes the
 * component before the executer. A command returns 1 after printing usage for bad arguments, and 0
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BusinessRules.Antivirus;
using Common.Registry;
using Configuration.SecurityForExchange.Antivirus;
using Configuration.SecurityForExchange.ExchangeServer;
using Enterprise.Common;
using Enterprise.Common.Scheduling;
using Enterprise.Common.Threading;
using Enterprise.Configuration.ClientHolder.Helpers;
using Microsoft.Win32;
using Stubs.Servers;

namespace ExchangeHost
{
    /// <summary>
    /// What the administration console and Exchange trigger for background scanning and store
    /// protection, through the start that joins them; each prints the VSAPI registry values. As
    /// Exchange does, a reload request (ReloadNow) is taken and set back to 0 when it is printed.
    /// </summary>
    public static class BackgroundCommands
    {
        /// <summary>
        /// The two stores the commands know, keyed by the name typed on the command line; the GUIDs
        /// are fixed so repeated runs refer to the same stores.
        /// </summary>
        private static readonly Dictionary<string, IExchangeStore> Stores = new Dictionary<string, IExchangeStore>
        {
            { "mailbox", new ExchangeStore(new Guid("0f6a1a52-4c1e-4d8b-9a51-3b0c1d2e3f40"), ExchangeStoreType.Private) },
            { "public", new ExchangeStore(new Guid("7c2b9e14-0d3a-4f65-8e27-5a6b7c8d9e01"), ExchangeStoreType.Public) }
        };

        /// <summary>
        /// background-scan &lt;seconds&gt;: starts the scan by hand and aborts it after the seconds.
        /// </summary>
        public static int BackgroundScan(string[] args)
        {
            int seconds;
            // The only argument must be a non-negative integer; 0 starts the scan and disposes the
            // component at once.
            if (args.Length != 1 || !int.TryParse(args[0], out seconds) || seconds < 0)
            {
                Console.Error.WriteLine("usage: ExchangeHost background-scan <seconds>");
                return 1;
            }
            // No stores are configured, and a 30-day lower age limit is enabled, which matches the
            // title printed below.
            var configuration = NewConfiguration(new IExchangeStore[0])
                .Set<IVsapiBackgroundScanningLowerAgeLimitSettings, bool>(s => s.Enabled, true)
                .Set<IVsapiBackgroundScanningLowerAgeLimitSettings, int>(s => s.DayCount, 30);
            using (var executer = new DelayedJobExecuter())
            {
                var start = Start(configuration, executer);
                Console.WriteLine("VSAPI values of HKLM\\" + VsapiRegistry.VirusScanKey + " (lower age limit: 30 days):");
                PrintVirusScanValues("before the scan");
                start.TaskManager.GetTaskOperator(BackgroundScanningAndStoresProtection.BackgroundScanningTaskId).Run(TaskStartReason.Manual);
                for (int second = 1; second <= seconds; second++)
                {
                    Thread.Sleep(1000);
                    PrintVirusScanValues("running, " + second + " s");
                }
                // Disposed explicitly, still inside the executer's using block, so the last print
                // shows the values after the abort.
                start.Dispose();
                PrintVirusScanValues("after the abort");
            }
            return 0;
        }

        /// <summary>
        /// protect-stores [mailbox|public=on|off ...]: synchronizes the store list, propagates the
        /// store states, then applies each switch as the administration console would.
        /// </summary>
        public static int ProtectStores(string[] args)
        {
            // Each argument is split on '=', so "mailbox=on" gives two parts, while "mailbox=on=x"
            // gives three and fails the check; no arguments at all is valid, and the command then
            // only starts and prints.
            var switches = args.Select(arg => arg.Split('=')).ToList();
            if (switches.Any(pair => pair.Length != 2 || !Stores.ContainsKey(pair[0]) || (pair[1] != "on" && pair[1] != "off")))
            {
                Console.Error.WriteLine("usage: ExchangeHost protect-stores [mailbox|public=on|off ...]");
                return 1;
            }
            var configuration = NewConfiguration(Stores.Values.ToList());
            var states = configuration.Load<IGlobalExchangeStoreStates>().StoreStates;
            // Seeds an entry for the empty GUID, which no configured store has, and marks the
            // public store off, so the prints before and after starting can be compared.
            states.Add(Guid.Empty, true);
            states.Add(Stores["public"].StoreGuid, false);
            Console.WriteLine("storage settings: " + string.Join(", ", Stores.Select(store => store.Key + " " + store.Value.StoreGuid)));
            PrintStoreStates("global store states before", states);
            using (var executer = new DelayedJobExecuter())
            using (Start(configuration, executer))
            {
                PrintStoreStates("global store states after synchronizing", states);
                PrintStoreValues();
                foreach (var pair in switches)
                {
                    // Switches are applied in argument order, so a later switch for the same store
                    // wins; the settings object is saved again after each one.
                    states[Stores[pair[0]].StoreGuid] = pair[1] == "on";
                    configuration.Save(configuration.Load<IGlobalExchangeStoreStates>());
                    Console.WriteLine("switched " + pair[0] + " " + pair[1]);
                    PrintStoreValues();
                }
            }
            return 0;
        }

        private static InMemoryConfigurationService NewConfiguration(IEnumerable<IExchangeStore> stores)
        {
            // A fresh in-memory service gets the given stores and an empty state dictionary.
            return new InMemoryConfigurationService()
                .Set<IStoragesSubset, IEnumerable<IExchangeStore>>(s => s.Stores, stores)
                .Set<IGlobalExchangeStoreStates, IDictionary<Guid, bool>>(s => s.StoreStates, new Dictionary<Guid, bool>());
        }

        private static BackgroundScanningAndStoresProtection Start(InMemoryConfigurationService configuration, IDelayedJobExecuter executer)
        {
            // The same in-memory service is passed as both of the first two arguments, together
            // with a context for the local machine name.
            return new BackgroundScanningAndStoresProtection(configuration, configuration, new ExchangeServerContext(Environment.MachineName),
                                                             executer, new CurrentTimeProvider(), TimeSpan.FromMinutes(1));
        }

        private static void PrintVirusScanValues(string title)
        {
            // CreateSubKey opens the key and creates it when it is absent, so printing works
            // before anything has been written there.
            using (var key = Registry.LocalMachine.CreateSubKey(VsapiRegistry.VirusScanKey))
            {
                var ageLimit = key.GetValue("BackgroundScanningLowerAgeLimit");
                // The age limit is read as a FILETIME and shown as a local date and time, or as
                // (none) when it is missing; printing also takes the reload request and resets it.
                Console.WriteLine("  {0}: {1} = {2}, BackgroundScanningLowerAgeLimit = {3}, {4}", title, VsapiRegistry.BackgroundScanning, key.GetValue(VsapiRegistry.BackgroundScanning) ?? "(none)",
                                  ageLimit == null ? "(none)" : DateTime.FromFileTime((long)ageLimit).ToString("yyyy-MM-dd HH:mm:ss"),
                                  TakeReloadRequest(key));
            }
        }

        private static void PrintStoreStates(string title, IDictionary<Guid, bool> states)
        {
            // Each state is named after the store with that GUID, or shown as the GUID with a note
            // when no configured store has it.
            Console.WriteLine(title + ": " + string.Join(", ", states.Select(state =>
                (Stores.Where(store => store.Value.StoreGuid == state.Key).Select(store => store.Key).FirstOrDefault() ?? state.Key + " (not in the storage settings)")
                + (state.Value ? " on" : " off"))));
        }

        private static void PrintStoreValues()
        {
            foreach (var store in Stores)
            {
                Console.WriteLine("  {0} store {1} ({2}) on {3}: VirusScanEnabled = {4}", store.Key, store.Value.StoreGuid, store.Value.StoreType,
                                  Environment.MachineName, ExchangeStoreRegistryUtils.GetVirusScanEnabledValue(store.Value.StoreGuid,
                                      store.Value.StoreType, Environment.MachineName) ?? "(none)");
            }
            using (var key = Registry.LocalMachine.CreateSubKey(VsapiRegistry.VirusScanKey))
                Console.WriteLine("  " + TakeReloadRequest(key));
        }

        private static string TakeReloadRequest(RegistryKey virusScanKey)
        {
            // Equals compares boxed values, so only a DWORD of 1 counts as a request. The value is
            // then written as 0 whatever it was, so each request is reported only once.
            bool requested = Equals(virusScanKey.GetValue(VsapiRegistry.ReloadNow), 1);
            virusScanKey.SetValue(VsapiRegistry.ReloadNow, 0, RegistryValueKind.DWord);
            return requested ? "VSAPI reload requested" : "no VSAPI reload requested";
        }
    }
}
