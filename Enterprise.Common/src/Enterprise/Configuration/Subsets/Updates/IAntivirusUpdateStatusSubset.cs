using System;

namespace Enterprise.Configuration.Subsets.Updates
{
    /// <summary>
    /// The state of the anti-virus bases; the issue date is null before the first update.
    /// </summary>
    public interface IAntivirusUpdateStatusSubset
    {
        DateTime? IssueDate { get; }
        long NumberOfRecords { get; }
    }
}
