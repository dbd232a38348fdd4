using System.Collections.Generic;

namespace Enterprise.Configuration.Subsets
{
    /// <summary>
    /// A list setting that can be switched off as a whole.
    /// </summary>
    public interface IEntityListSettings<out TItem>
    {
        bool Enabled { get; }
        IEnumerable<TItem> List { get; }
    }
}
