using Configuration.SecurityForExchange.ScanExcludedItem;
using Enterprise.Configuration.Subsets;

namespace Configuration.SecurityForExchange.Antivirus
{
    /// <summary>
    /// What the anti-virus does not scan.
    /// </summary>
    public interface IAntivirusExclusionSettings3
    {
        IAntivirusExcludedFileMasksSettings ExcludedFileMasks { get; }

        IEntityListSettings<IScanExcludedItem> ExcludedEmailAddresses { get; }

        bool ExcludeArchives { get; }

        /// <summary>
        /// Whether the nesting depth of scanned containers is limited to MaximumDepth.
        /// </summary>
        bool UseMaximumDepth { get; }

        int MaximumDepth { get; }
    }
}
