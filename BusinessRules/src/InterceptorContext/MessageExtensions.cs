/*
 * Extension that turns a message's single recipient string into separate addresses: a null string
 * counts as empty, and the result is copied to an array, so enumerating it again does not split
 * the string again.
 */
using System.Collections.Generic;
using System.Linq;
using Enterprise.Common;

namespace InterceptorContext
{
    public static class MessageExtensions
    {
        private static readonly char[] AddressSeparators = { ';', ',' };

        /// <summary>
        /// Splits <see cref="IMessage.AllRecipientEmailAddresses"/> into trimmed, non-empty addresses.
        /// </summary>
        public static IEnumerable<string> GetAllRecipientEmailAddresses(this IMessage message)
        {
            Guard.CheckNotNull(message, "message");

            // Example: " a@x ;, b@y" splits into " a@x ", "" and " b@y", which gives a@x and b@y.
            return (message.AllRecipientEmailAddresses ?? string.Empty).Split(AddressSeparators)
                .Select(address => address.Trim()).Where(address => address.Length > 0).ToArray();
        }
    }
}
