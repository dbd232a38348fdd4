/*
 * Regex tests over address lists: one asks whether every address matches some pattern, the other
 * whether any address matches any pattern.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Enterprise.Common;

namespace BusinessRules.Scanning
{
    public static class EmailListUtilities
    {
        #region Public Methods

        public static bool DoAllAddressesMatch(IEnumerable<string> addresses, IEnumerable<Regex> regexList)
        {
            return !addresses.Any() || addresses.All(
                recipient => regexList.Any(regex => regex.IsMatch(recipient)));
        }

        public static bool FindAnyMatchingAddress(IEnumerable<string> addresses, IEnumerable<Regex> regexList)
        {
            AdvancedGuard.CheckValuesNotNull(new
                    {
                        addresses,
                        regexList
                    });

            // Every address is paired with every pattern, and Any stops at the first match; an
            // empty address or pattern list returns false, unlike the true that
            // DoAllAddressesMatch gives for no addresses.
            var addressesRegexsMatches = addresses.SelectMany(recipient => regexList,
                                                              (recipient, regex) => new
                                                                  {
                                                                      Match = regex.IsMatch(recipient)
                                                                  });

            return addressesRegexsMatches.Any(item => item.Match);
        }

        #endregion
    }
}
