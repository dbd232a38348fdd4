using System;
using System.Runtime.CompilerServices;

namespace Enterprise.Common
{
    /// <summary>
    /// Checks the members of an anonymous object, <c>new { a, b }</c>, so that a null member is reported by its name;
    /// any other value is checked as it is.
    /// </summary>
    public static class AdvancedGuard
    {
        public static void CheckValuesNotNull<T>(T values) where T : class
        {
            Guard.CheckNotNull(values, "values");
            if (!typeof(T).IsDefined(typeof(CompilerGeneratedAttribute), false))
            {
                return;
            }
            foreach (var property in typeof(T).GetProperties())
            {
                Guard.CheckNotNull(property.GetValue(values, null), property.Name);
            }
        }

        public static void CheckValuesNotNull(params object[] values)
        {
            Guard.CheckValuesNotNull(values);
        }
    }
}
