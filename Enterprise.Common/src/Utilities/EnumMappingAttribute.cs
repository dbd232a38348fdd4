/*
 * Attribute placed on enum fields to attach one or more code values, exposed as a sequence through
 * Codes.
 */
using System.Collections.Generic;

namespace Enterprise.Common.Utilities
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class EnumMappingAttribute : System.Attribute
    {
        private readonly object[] _codes;
        public EnumMappingAttribute(params object[] codes)
        {
            // A lone null argument arrives as a null array, so it becomes one null code.
            _codes = codes ?? new object[] { null };
        }

        public IEnumerable<object> Codes
        {
            get
            {
                return _codes;
            }
        }
    }
}
