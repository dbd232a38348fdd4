/*
 * Keeps two copies of the background-scanning options in step: the VSAPI subset, treated as the
 * registry copy, and the scanning settings in the configuration. An update to either subset copies
 * its Enabled and attachment-only values onto the other. The shared compare step saves only when
 * those two values differ. Each handler loads fresh copies of both subsets on every call and holds
 * no other state.
 */
using Configuration.SecurityForExchange.Antivirus;
using Enterprise.Common;
using Enterprise.Configuration.ClientHolder.Interfaces;
using Enterprise.Configuration.UpdateNotifications;

namespace BusinessRules.Antivirus.BackgroundScanning
{
    public class ScanningRegistrySettingsSynchronizer
    {
        private readonly IConfigurationManager _configurationManager;

        public ScanningRegistrySettingsSynchronizer(ISubsetUpdatedEventSource subsetUpdatedEventSource,
                                                    IConfigurationManager configurationManager)
        {
            AdvancedGuard.CheckValuesNotNull(subsetUpdatedEventSource, configurationManager);

            _configurationManager = configurationManager;

            // The direction follows the subset that changed. A VSAPI subset update pushes registry
            // values to the configuration, and a scanning-settings update pushes configuration
            // values to the registry.
            subsetUpdatedEventSource.SubscribeToSubsetUpdatedEvent(typeof (IVsapiSubset),
                                                                   WriteVsapiSettingsFromRegistryToConfiguration);
            subsetUpdatedEventSource.SubscribeToSubsetUpdatedEvent(typeof (IVsapiScanningSettings),
                                                                   WriteVsapiSettingsFromConfigurationToRegistry);
        }

        private void WriteVsapiSettingsFromRegistryToConfiguration()
        {
            SynchronizeSubset((registrySubset, clusterSubset) =>
                                  {
                                      clusterSubset.Enabled = registrySubset.Enabled;
                                      clusterSubset.BackgroundScanningAttachmentMessagesOnly =
                                          registrySubset.BackgroundScanningAttachmentMessagesOnly;

                                      return clusterSubset;
                                  });
        }

        private void WriteVsapiSettingsFromConfigurationToRegistry()
        {
            SynchronizeSubset((registrySubset, clusterSubset) =>
                                  {
                                      registrySubset.Enabled = clusterSubset.Enabled;
                                      registrySubset.BackgroundScanningAttachmentMessagesOnly =
                                          clusterSubset.BackgroundScanningAttachmentMessagesOnly;

                                      return registrySubset;
                                  });
        }

        /// <summary>
        /// The delegate changes one of the loaded objects and returns it to be saved. For example,
        /// with registry Enabled true and configuration Enabled false, a scanning-settings update
        /// sets the registry copy to false and saves it. Once both fields match, a further call
        /// saves nothing.
        /// </summary>
        private void SynchronizeSubset(System.Func<IVsapiSubset, IVsapiScanningSettings, object> getUpdatedSubset)
        {
            var registrySubset = _configurationManager.Load<IVsapiSubset>();
            var configurationSubset  = _configurationManager.Load<IVsapiScanningSettings>();

            
            bool areSubsetsDifferent = registrySubset.Enabled != configurationSubset.Enabled ||
                                       registrySubset.BackgroundScanningAttachmentMessagesOnly !=
                                       configurationSubset.BackgroundScanningAttachmentMessagesOnly;

            if (areSubsetsDifferent)
            {
                _configurationManager.Save(getUpdatedSubset(registrySubset, configurationSubset));
            }
        }
    }
}
