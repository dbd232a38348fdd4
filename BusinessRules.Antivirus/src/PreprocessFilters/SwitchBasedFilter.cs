using BusinessRules.Scanning;

namespace BusinessRules.Antivirus.PreprocessFilters
{
    /// <summary>
    /// Base class for Antivirus transport and vsapi switch filters
    /// </summary>
    public class SwitchBasedFilter<TMessage> : PreprocessFilter<TMessage>
        where TMessage : InterceptorContext.IMessage, new()
    {
        /// <summary>
        /// Antivirus settings
        /// </summary>
        public AntivirusSettings AntivirusSettings { get; set; }

        /// <summary>
        /// Check if message must be skipped
        /// </summary>
        /// <param name="message">The <see cref="TMessage"/> that must be proceeded</param>
        /// <returns>
        /// <b>true</b> - message must be skipped, it will be returned in a <see cref="InterceptorContext.Rule"/> unmodified;<br/>
        /// <b>false</b> - message must be proceeded
        /// </returns>
        protected override bool MustMessageBeSkipped(TMessage message)
        {
            // AntivirusSettings has to be set before the first message, otherwise this throws a
            // NullReferenceException. A true result means the whole message passes through
            // unscanned.
            return AntivirusSettings.GeneralSettings.ProtectionEnabled == false;
        }
    }
}
