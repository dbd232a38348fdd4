using System.Collections.Generic;
using System.Linq;
using Enterprise.Common;

namespace Enterprise.Notifications.Notifiers
{
    public static class EmailHelper
    {
        /// <summary>
        /// The addresses of a list separated by ';' or ',', trimmed, the empty ones left out.
        /// </summary>
        public static IEnumerable<string> SplitRecipients(string recipients)
        {
            Guard.CheckNotNull(recipients, "recipients");
            return recipients.Split(';', ',').Select(address => address.Trim()).Where(address => address.Length > 0).ToArray();
        }
    }
}
