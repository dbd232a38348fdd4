using System.ComponentModel;

namespace InterceptorContext
{
    /// <summary>
    /// The status written into the interceptor's status header; the description is the header value.
    /// </summary>
    public enum InterceptorStatus
    {
        [Description("error")]
        Error,

        [Description("processed by anti-virus")]
        AntivirusIntervention,

        [Description("skipped: protection disabled")]
        CheckByProtectionEnableSwitch,

        [Description("skipped: license")]
        CheckByLicense,

        [Description("skipped: whitelisted address")]
        CheckByWhiteListExcludedAddress
    }
}
