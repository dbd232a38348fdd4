using System;
using System.Linq;
using System.Reflection;

namespace Enterprise.Common.Utilities
{
    /// <summary>
    /// Maps between an own enum and another one through the <see cref="EnumMappingAttribute"/> on
    /// the own enum's fields, which list the other enum's codes (as its values or their numbers).
    /// </summary>
    public static class EnumMapper
    {
        /// <summary>
        /// The own value whose field lists the other value; throws when no field lists it.
        /// </summary>
        public static TOwn Map<TOther, TOwn>(TOther value) where TOther : struct where TOwn : struct
        {
            foreach (var field in typeof(TOwn).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (GetCodes<TOther>(field).Contains(value))
                {
                    return (TOwn)field.GetValue(null);
                }
            }
            throw new ArgumentOutOfRangeException("value", value, typeof(TOwn).Name + " has no value mapped from it");
        }

        /// <summary>
        /// The first code the own value's field lists; throws when it lists none.
        /// </summary>
        public static TOther ReverseMap<TOwn, TOther>(TOwn value) where TOwn : struct where TOther : struct
        {
            var field = typeof(TOwn).GetField(value.ToString(), BindingFlags.Public | BindingFlags.Static);
            Guard.CheckTrue<ArgumentOutOfRangeException>(field != null && GetCodes<TOther>(field).Any(),
                () => new ArgumentOutOfRangeException("value", value, "No " + typeof(TOther).Name + " is mapped to it"));
            return GetCodes<TOther>(field).First();
        }

        private static TOther[] GetCodes<TOther>(FieldInfo field) where TOther : struct
        {
            var attribute = (EnumMappingAttribute)Attribute.GetCustomAttribute(field, typeof(EnumMappingAttribute));
            return attribute == null
                ? new TOther[0]
                : attribute.Codes.Where(code => code != null)
                    .Select(code => code is TOther ? (TOther)code : (TOther)Enum.ToObject(typeof(TOther), code)).ToArray();
        }
    }
}
