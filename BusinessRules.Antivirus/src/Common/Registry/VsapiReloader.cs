using Microsoft.Win32;

namespace Common.Registry
{
    /// <summary>
    /// Asks Exchange to reload VSAPI, so changed registry settings and bases take effect.
    /// </summary>
    public class VsapiReloader
    {
        public void SignalReloadNeeded()
        {
            using (RegistryKey virusScanKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(VsapiRegistry.VirusScanKey))
            {
                virusScanKey.SetValue(VsapiRegistry.ReloadNow, 1, RegistryValueKind.DWord);
            }
        }
    }
}
