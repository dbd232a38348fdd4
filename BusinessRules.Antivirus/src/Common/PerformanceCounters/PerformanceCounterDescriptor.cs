using System;
using Enterprise.Common;
using Enterprise.Common.Localizing;

namespace Common.PerformanceCounters
{
    /// <summary>
    /// A counter's name, which identifies it, and its description in the language of a resource
    /// provider.
    /// </summary>
    public sealed class PerformanceCounterDescriptor
    {
        public PerformanceCounterDescriptor(string name, Func<IResourceProvider, string> descriptionGetter)
        {
            Guard.CheckNotEmpty(name, "name");
            Guard.CheckNotNull(descriptionGetter, "descriptionGetter");

            Name = name;
            DescriptionGetter = descriptionGetter;
        }

        public string Name { get; private set; }

        public Func<IResourceProvider, string> DescriptionGetter { get; private set; }
    }
}
