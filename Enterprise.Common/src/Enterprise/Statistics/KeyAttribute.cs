using System;

namespace Enterprise.Statistics
{
    /// <summary>
    /// Marks a property whose value, with the other keys, identifies a statistics row.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class KeyAttribute : Attribute
    {
    }
}
