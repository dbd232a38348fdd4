using System;

namespace Enterprise.Statistics
{
    /// <summary>
    /// Marks a property that adds up the values put into its row.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class AccumulatorAttribute : Attribute
    {
    }
}
