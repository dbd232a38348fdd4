using Configuration.SecurityForExchange.ScanExcludedItem;
using Enterprise.Configuration.Subsets;

namespace Configuration.SecurityForExchange.Antivirus
{
    /// <summary>
    /// The excluded recipients, groups replaced by their members.
    /// </summary>
    public interface IGroupExpandedAntivirusUserScanExclusions : IEntityListSettings<IScanExcludedItem>
    {
    }
}
