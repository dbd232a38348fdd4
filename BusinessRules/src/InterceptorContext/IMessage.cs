using System;

namespace InterceptorContext
{
    /// <summary>
    /// A message as the Exchange integration hands it to the rules.
    /// </summary>
    public interface IMessage
    {
        string Subject { get; set; }
        string From { get; set; }
        string SentRepresentingEmailAddress { get; set; }
        string To { get; set; }
        string Cc { get; set; }

        /// <summary>
        /// Every recipient address, separated by ';' or ','.
        /// </summary>
        string AllRecipientEmailAddresses { get; set; }

        long Size { get; set; }
        string ServerName { get; set; }
        DateTime? SubmitTime { get; set; }
        DateTime? DeliveryTime { get; set; }
    }
}
