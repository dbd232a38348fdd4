using System;
using System.Collections.Generic;
using Configuration.SecurityForExchange.ScanExcludedItem;
using Enterprise.Common;
using Enterprise.Configuration.ClientHolder.Interfaces;

namespace Common.UserScanExclusion
{
    /// <summary>
    /// What a <see cref="GroupExpandedUserScanExclusionsProvider{TSubset,TExpandedSubset}"/> needs:
    /// where the exclusion subset comes from, and how an excluded item is expanded (a group into
    /// its members, any other item into itself).
    /// </summary>
    public sealed class GroupExpandedUserScanExclusionsProviderArguments<TSubset>
    {
        public GroupExpandedUserScanExclusionsProviderArguments(IConfigurationManager configurationManager,
            Func<IScanExcludedItem, IEnumerable<IScanExcludedItem>> expandItem)
        {
            AdvancedGuard.CheckValuesNotNull(new { configurationManager, expandItem });

            ConfigurationManager = configurationManager;
            ExpandItem = expandItem;
        }

        public IConfigurationManager ConfigurationManager { get; private set; }

        public Func<IScanExcludedItem, IEnumerable<IScanExcludedItem>> ExpandItem { get; private set; }
    }
}
