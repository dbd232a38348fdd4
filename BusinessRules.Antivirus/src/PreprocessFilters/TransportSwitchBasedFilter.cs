using BusinessRules.Scanning.Transport;

namespace BusinessRules.Antivirus.PreprocessFilters
{
    /// <summary>
    /// Filter that checks a protection switch value
    /// </summary>
    public class TransportSwitchBasedFilter : SwitchBasedFilter<AntivirusTransportMessage>
    {
        /// <summary>
        /// Accessor to attribute that defines a policy of determines status header
        /// </summary>
        public InterceptorStatusHeaderFactory InterceptorStatusHeaderFactory { get; set; }

        /// <summary>
        /// Update message properties before it passed to the next filter
        /// </summary>
        /// <param name="message">Message to update</param>
        protected override void UpdateProperties(AntivirusTransportMessage message)
        {
            // The cast assumes the injected settings are transport settings; any other
            // AntivirusSettings throws an InvalidCastException.
            var transportSettings = (TransportAntivirusSettings)AntivirusSettings;
            // With X-headers off, a message skipped because protection is disabled passes with no
            // status header.
            if (transportSettings.AddXHeaders == false) return;
            message.Headers =
                new[]
                    {
                        InterceptorStatusHeaderFactory.Create(
                            InterceptorContext.InterceptorStatus.CheckByProtectionEnableSwitch)
                    };
        }
    }
}
