using System;

namespace Enterprise.Statistics
{
    /// <summary>
    /// Marks a property that counts the data put into its row.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class CounterAttribute : Attribute
    {
    }
}
