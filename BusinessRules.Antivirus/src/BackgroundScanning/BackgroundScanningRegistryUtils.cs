/*
 * Reads and writes the background-scanning values under the virus-scan key in HKEY_LOCAL_MACHINE:
 * an on/off flag and a lower age limit stored as a file time. Each call opens the key for writing,
 * creating it when missing, and closes it before returning.
 */
using System;
using Common.Registry;
using Configuration.SecurityForExchange.Antivirus;
using Enterprise.Common;
using Microsoft.Win32;

namespace BusinessRules.Antivirus.BackgroundScanning
{
    public static class BackgroundScanningRegistryUtils
    {
        public static bool IsBackgroundScanningActive()
        {
            using (RegistryKey virusScanKey = Registry.LocalMachine.CreateSubKey(VsapiRegistry.VirusScanKey, true))
            {
                // A missing value comes back as null, which Convert.ToInt32 turns into 0, so an
                // absent flag reads as inactive.
                int regKeyValue = Convert.ToInt32(virusScanKey.GetValue(VsapiRegistry.BackgroundScanning));
                return (regKeyValue != 0);
            }
        }

        public static void WriteBackgroundScanningFlag(bool enabled)
        {
            using (RegistryKey virusScanKey = Registry.LocalMachine.CreateSubKey(VsapiRegistry.VirusScanKey, true))
            {
                // RegistryKey stores the bool as a DWORD of 1 or 0.
                virusScanKey.SetValue(VsapiRegistry.BackgroundScanning, enabled, RegistryValueKind.DWord);
            }
        }

        private static readonly DateTime MinValue = DateTime.FromFileTimeUtc(0);

        public static void WriteBackgroundScanningLowerAgeLimit(IVsapiBackgroundScanningLowerAgeLimitSettings settings,
                                                                ICurrentTimeProvider currentTimeProvider)
        {
            Guard.GetNotNull(settings, "settings");
            DateTime backgroundScanningLowerAgeLimit =
                CalculateBackgroundScanningLowerAgeLimit(settings, currentTimeProvider);

            using (RegistryKey virusScanKey = Registry.LocalMachine.CreateSubKey(VsapiRegistry.VirusScanKey, true))
            {
                virusScanKey.SetValue("BackgroundScanningLowerAgeLimit", backgroundScanningLowerAgeLimit.ToFileTime(),
                                      RegistryValueKind.QWord);
            }
        }

        private static DateTime CalculateBackgroundScanningLowerAgeLimit(
            IVsapiBackgroundScanningLowerAgeLimitSettings settings, ICurrentTimeProvider currentTimeProvider)
        {
            // Disabled settings yield file time 0 instead of a computed limit. Otherwise DayCount
            // whole days are subtracted from the current UTC time, so a DayCount of 30 gives a
            // limit 30 days before now.
            if (!settings.Enabled)
            {
                return MinValue;
            }

            return currentTimeProvider.GetCurrentUtcTime() - new TimeSpan(settings.DayCount, 0, 0, 0);
        }
    }
}
