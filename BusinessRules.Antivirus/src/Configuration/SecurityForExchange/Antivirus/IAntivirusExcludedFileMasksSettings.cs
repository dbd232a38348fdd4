/*
 * The excluded file masks, as an entity list of wildcard masks.
 */
using Enterprise.Configuration.Subsets;

namespace Configuration.SecurityForExchange.Antivirus
{
    public interface IAntivirusExcludedFileMasksSettings : IEntityListSettings<IFileMask>
    {
    }
}
