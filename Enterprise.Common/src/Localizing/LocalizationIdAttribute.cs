using System;

namespace Enterprise.Common.Localizing
{
    /// <summary>
    /// Names the resource string that describes the marked member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class)]
    public sealed class LocalizationIdAttribute : Attribute
    {
        public LocalizationIdAttribute(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }
    }
}
