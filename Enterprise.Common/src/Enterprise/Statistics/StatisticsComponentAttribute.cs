using System;

namespace Enterprise.Statistics
{
    /// <summary>
    /// Marks a class whose instances are statistics rows.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StatisticsComponentAttribute : Attribute
    {
    }
}
