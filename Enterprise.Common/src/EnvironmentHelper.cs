using System;

namespace Enterprise.Common
{
    public static class EnvironmentHelper
    {
        /// <summary>
        /// Replaces each %NAME% by the value of that environment variable; unknown names stay.
        /// </summary>
        public static string ReplaceEnvironmentVariables(string value)
        {
            value.CheckNotNull("value");
            return Environment.ExpandEnvironmentVariables(value);
        }
    }
}
