using System.Collections.Generic;
using System.Linq;
using Configuration.SecurityForExchange.ScanExcludedItem;
using Enterprise.Common;
using Enterprise.Configuration.Subsets;

namespace Common.UserScanExclusion
{
    /// <summary>
    /// Gives the excluded recipients of a TSubset, a subclass picking its exclusion list, with the
    /// groups expanded, for a subset of type TExpandedSubset.
    /// </summary>
    public abstract class GroupExpandedUserScanExclusionsProvider<TSubset, TExpandedSubset>
    {
        private readonly GroupExpandedUserScanExclusionsProviderArguments<TSubset> _arguments;

        protected GroupExpandedUserScanExclusionsProvider(GroupExpandedUserScanExclusionsProviderArguments<TSubset> arguments)
        {
            _arguments = Guard.GetNotNull(arguments, "arguments");
        }

        /// <summary>
        /// Empty when the exclusion list is switched off.
        /// </summary>
        public IEnumerable<IScanExcludedItem> GetExpandedExclusionList()
        {
            IEntityListSettings<IScanExcludedItem> exclusions = GetExclusionListProperty(_arguments.ConfigurationManager.Load<TSubset>());
            return exclusions == null || !exclusions.Enabled
                ? new IScanExcludedItem[0]
                : exclusions.List.SelectMany(item => _arguments.ExpandItem(item)).ToArray();
        }

        protected abstract IEntityListSettings<IScanExcludedItem> GetExclusionListProperty(TSubset userScanExclusionSubset);
    }
}
