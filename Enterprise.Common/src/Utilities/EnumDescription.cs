using System.ComponentModel;

namespace Enterprise.Common.Utilities
{
    public static class EnumDescription
    {
        /// <summary>
        /// The text of the value's <see cref="DescriptionAttribute"/>, or the default when it has none.
        /// </summary>
        public static string TryGet<T>(T value, string defaultDescription) where T : struct
        {
            var field = typeof(T).GetField(value.ToString());
            var attribute = field == null ? null : (DescriptionAttribute)System.Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute == null ? defaultDescription : attribute.Description;
        }
    }
}
