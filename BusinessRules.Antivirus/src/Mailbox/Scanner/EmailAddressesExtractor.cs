using System;
using System.Text.RegularExpressions;

namespace Mailbox.Scanner
{
    /// <summary>
    /// Finds the SMTP address that an Exchange address encodes, such as a legacy Exchange DN
    /// "IMCEASMTP-john+40example+2Ecom@org" (john@example.com) or one whose last common name is
    /// an SMTP address ("/o=Org/ou=Group/cn=Recipients/cn=john@example.com").
    /// </summary>
    public static class EmailAddressesExtractor
    {
        private static readonly Regex Encapsulated = new Regex(@"IMCEASMTP-(?<address>[^@]+)@", RegexOptions.IgnoreCase);
        private static readonly Regex LastCommonName = new Regex(@"/cn=(?<address>[^/]+@[^/]+)$", RegexOptions.IgnoreCase);
        private static readonly Regex EscapedCharacter = new Regex(@"\+(?<code>[0-9A-Fa-f]{2})");

        /// <summary>
        /// The encoded SMTP address, or the address itself when it encodes none.
        /// </summary>
        public static string Extract(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return address;
            }

            Match match = Encapsulated.Match(address);
            if (match.Success)
            {
                return EscapedCharacter.Replace(match.Groups["address"].Value,
                    escaped => ((char)Convert.ToInt32(escaped.Groups["code"].Value, 16)).ToString());
            }

            match = LastCommonName.Match(address);
            return match.Success ? match.Groups["address"].Value : address;
        }
    }
}
