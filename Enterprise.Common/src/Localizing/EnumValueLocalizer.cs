using System;
using System.Reflection;

namespace Enterprise.Common.Localizing
{
    public static class EnumValueLocalizer
    {
        /// <summary>
        /// The resource string named by the value's <see cref="LocalizationIdAttribute"/>, or the value's name without one.
        /// </summary>
        public static string GetLocalizedValue(Enum value, IResourceProvider resourceProvider)
        {
            AdvancedGuard.CheckValuesNotNull(new { value, resourceProvider });

            FieldInfo field = value.GetType().GetField(value.ToString());
            var attribute = field == null
                ? null
                : (LocalizationIdAttribute)Attribute.GetCustomAttribute(field, typeof(LocalizationIdAttribute));
            return attribute == null ? value.ToString() : resourceProvider.GetString(attribute.Id);
        }
    }
}
