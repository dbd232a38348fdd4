/*
 * Holds the current VSAPI version settings and signals that VSAPI must be reloaded when newly
 * assigned settings carry a different Version from the stored ones.
 */
using Common.Registry;
using Enterprise.Configuration;
using Enterprise.Configuration.Subsets.Antivirus;
using Enterprise.Configuration.Subsets.Updates;

namespace BusinessRules.Antivirus
{
    /// <summary>
    /// Объект, ответственный за релоад Vsapi при изменении версии баз.
    /// </summary>
    public class VsapiReloaderWhenBasesVersionChanged
    {
        private IVsapiVersionSettings _vsapiVersionSettings;

        /// <summary>
        /// Свойство, устанавливающие настройки активации баз Vsapi.
        /// </summary>
        public IVsapiVersionSettings VsapiVersionSettings
        {
            get
            {
                return _vsapiVersionSettings;
            }
            set
            {                
                // The first assignment only stores the value and does not signal a reload.
                if(_vsapiVersionSettings == null)
                {
                    _vsapiVersionSettings = value;
                    return;
                }

                // A value with the same Version is ignored, and the previously stored object is
                // kept.
                if(_vsapiVersionSettings.Version == value.Version)
                {
                    return;
                }

                _vsapiVersionSettings = value;
                // The signal is raised after the new settings are stored, so the getter already
                // returns them.
                new VsapiReloader().SignalReloadNeeded();
            }
        }
    }
}
