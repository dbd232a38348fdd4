// Stand-in for the product's licensing component: no key is ever installed, so every answer is
// "not functional, no key". The licence check of the rules therefore skips every message.
using Enterprise.Licensing;

namespace Stubs.Servers
{
    public sealed class UnlicensedLicensingProvider : ILicensingProvider
    {
        public LicensingStatusInfo GetLicensingStatusInfo()
        {
            return new LicensingStatusInfo { IsFunctional = false, InvalidityReason = InvalidityReason.NoKey };
        }
    }
}
