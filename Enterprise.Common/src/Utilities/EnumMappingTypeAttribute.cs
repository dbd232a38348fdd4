/*
 * Attribute placed on an enum declaration that records an associated Type, set once by its
 * constructor.
 */
namespace Enterprise.Common.Utilities
{
    [System.AttributeUsage(System.AttributeTargets.Enum)]
    public sealed class EnumMappingTypeAttribute : System.Attribute
    {
        public EnumMappingTypeAttribute(System.Type sourceType)
        {
            SourceType = sourceType;
        }
        public System.Type SourceType { get; private set; }
    }
}
