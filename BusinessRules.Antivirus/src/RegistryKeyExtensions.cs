using System;
using Microsoft.Win32;
using Enterprise.Common;

namespace BusinessRules.Antivirus
{
    ///<summary>
    ///A class with extension methods for <see cref="RegistryKey"/>
    ///</summary>
    public static class RegistryKeyExtensions
    {
        ///<summary>
        /// Creates or opens a subkey
        ///</summary>
        ///<param name="registryKey">Parent registry key</param>
        ///<param name="subkeyName">The name or path of the subkey to create or open. This string is not case-sensitive.</param>
        ///<param name="throwOnNullKeyReturned"> Set to True to throw an application exception when the key was not found</param>
        ///<returns>The subkey, or null if the operation failed.</returns>
        ///<exception cref="ApplicationException">When key was not found and throwOnNullKeyReturned is set to True</exception>
        public static RegistryKey CreateSubKey(this RegistryKey registryKey, string subkeyName, bool throwOnNullKeyReturned)
        {
            // Only the parent is checked; subkeyName is passed straight to
            // RegistryKey.CreateSubKey.
            Guard.CheckNotNull(registryKey, "registryKey");

            var subkey = registryKey.CreateSubKey(subkeyName);
            // When the flag is false a null subkey is returned to the caller unchanged.
            if (throwOnNullKeyReturned)
                Guard.CheckNotNull(subkey, () => new ApplicationException("Cannot open registry key: " + subkeyName));
            return subkey;
        }
    }
}
