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

            string storeKey = string.Format(@"{0}\{1}\{2}-{3}", InformationStoreKey, serverName,
                storeType == ExchangeStoreType.Public ? "Public" : "Private", storeGuid.ToString("D"));
            using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(storeKey))
            {
                int newValue = enabled ? 1 : 0;
                object oldValue = key.GetValue(VirusScanEnabled);
                if (oldValue != null && Convert.ToInt32(oldValue) == newValue)
                    return false;
                key.SetValue(VirusScanEnabled, newValue, RegistryValueKind.DWord);
                return true;
            }
        }
    }
}
