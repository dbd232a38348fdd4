using System;

namespace Enterprise.Common.Helpers.FlaggedEnum
{
    public static class FlaggedEnumExtensions
    {
        /// <summary>
        /// The value with the given flags set (when set is true) or cleared, the other flags kept.
        /// </summary>
        public static TEnum SetFlags<TEnum>(this TEnum value, TEnum flags, bool set) where TEnum : struct, Enum
        {
            ulong bits = Convert.ToUInt64(value);
            ulong flagBits = Convert.ToUInt64(flags);
            return (TEnum)Enum.ToObject(typeof(TEnum), set ? bits | flagBits : bits & ~flagBits);
        }
    }
}
