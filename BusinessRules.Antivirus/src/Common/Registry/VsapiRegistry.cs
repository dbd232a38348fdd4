namespace Common.Registry
{
    /// <summary>
    /// Where Exchange's virus scanning API (VSAPI) reads its settings, under HKEY_LOCAL_MACHINE.
    /// </summary>
    public static class VsapiRegistry
    {
        public const string VirusScanKey = @"SYSTEM\CurrentControlSet\Services\MSExchangeIS\VirusScan";

        /// <summary>
        /// Non-zero while the stores scan their content in the background.
        /// </summary>
        public const string BackgroundScanning = "BackgroundScanning";

        /// <summary>
        /// Set to 1 to make the stores reload the VSAPI settings; Exchange sets it back to 0.
        /// </summary>
        public const string ReloadNow = "ReloadNow";
    }
}
