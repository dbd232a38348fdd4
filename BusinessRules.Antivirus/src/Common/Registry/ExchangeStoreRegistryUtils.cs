using System;
using Enterprise.Common;
using Enterprise.Configuration.ClientHolder.Helpers;
using Microsoft.Win32;

namespace Common.Registry
{
    /// <summary>
    /// The per-store VSAPI switch: the VirusScanEnabled value of the store's key under the Exchange
    /// information store service of the server.
    /// </summary>
    public static class ExchangeStoreRegistryUtils
    {
        private const string InformationStoreKey = @"SYSTEM\CurrentControlSet\Services\MSExchangeIS";
        private const string VirusScanEnabled = "VirusScanEnabled";

        /// <summary>
        /// Writes the value only when it differs from the stored one; true when it was written.
        /// </summary>
        public static bool TrySetVirusScanEnabledValue(Guid storeGuid, ExchangeStoreType storeType, string serverName, bool enabled)
        {
            Guard.CheckNotEmpty(serverName, "serverName");

            using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(GetStoreKey(storeGuid, storeType, serverName)))
            {
                int newValue = enabled ? 1 : 0;
                object oldValue = key.GetValue(VirusScanEnabled);
                if (oldValue != null && Convert.ToInt32(oldValue) == newValue)
                {
                    return false;
                }
                key.SetValue(VirusScanEnabled, newValue, RegistryValueKind.DWord);
                return true;
            }
        }

        /// <summary>
        /// The stored value, or null when the store has none.
        /// </summary>
        public static object GetVirusScanEnabledValue(Guid storeGuid, ExchangeStoreType storeType, string serverName)
        {
            Guard.CheckNotEmpty(serverName, "serverName");

            using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(GetStoreKey(storeGuid, storeType, serverName)))
                return key == null ? null : key.GetValue(VirusScanEnabled);
        }

        private static string GetStoreKey(Guid storeGuid, ExchangeStoreType storeType, string serverName)
        {
            return string.Format(@"{0}\{1}\{2}-{3}", InformationStoreKey, serverName,
                storeType == ExchangeStoreType.Public ? "Public" : "Private", storeGuid.ToString("D"));
        }
    }
}
