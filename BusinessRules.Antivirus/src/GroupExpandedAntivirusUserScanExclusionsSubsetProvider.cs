/*
 * Specializes the generic group-expanding exclusion provider for antivirus settings, producing the
 * type that AntivirusSettings exposes as ExcludedEmailAddressesSettings.
 */
using Common.UserScanExclusion;
using Configuration.SecurityForExchange.Antivirus;
using Configuration.SecurityForExchange.ScanExcludedItem;
using Enterprise.Common;
using Enterprise.Configuration.Subsets;

namespace BusinessRules.Antivirus
{
    public sealed class GroupExpandedAntivirusUserScanExclusionsSubsetProvider : GroupExpandedUserScanExclusionsProvider
        <
            IAntivirusExclusionSettings3,
            IGroupExpandedAntivirusUserScanExclusions
        >
    {
        public GroupExpandedAntivirusUserScanExclusionsSubsetProvider(
            GroupExpandedUserScanExclusionsProviderArguments<IAntivirusExclusionSettings3> arguments)
            : base(arguments)
        {
        }

        /// <summary>
        /// Tells the base which list in the exclusion settings to read: the excluded e-mail
        /// addresses, not the file masks.
        /// </summary>
        protected override IEntityListSettings<IScanExcludedItem> GetExclusionListProperty(
            IAntivirusExclusionSettings3 userScanExclusionSubset)
        {
            AdvancedGuard.CheckValuesNotNull(userScanExclusionSubset);
            return userScanExclusionSubset.ExcludedEmailAddresses;
        }
    }
}
