using System.Collections.Generic;
using BusinessRules.Antivirus.AntivirusScannerService;
using BusinessRules.Scanning;
using Common;
using Enterprise.Common;
using Enterprise.Configuration.ClientHolder;
using Enterprise.Configuration.ClientHolder.Interfaces;
using Mailbox.Scanner;
using System.Text;

namespace BusinessRules.Antivirus
{
    /// <summary>
    /// Represents a Vsapi message
    /// </summary>
    public class VsapiMessage : Message, IVsapiMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VsapiMessage"/> class
        /// </summary>
        public VsapiMessage()
        {
            // Every string property starts out empty rather than null, so path building and
            // template values never see null from a fresh instance.
            DatabaseName = string.Empty;
            MailboxName = string.Empty;
            FolderName = string.Empty;
            UrlName = string.Empty;
            SentRepresentingName = string.Empty;
            ReceivedByEmailAddress = string.Empty;
            DisplayName = string.Empty;
            FileName = string.Empty;
            MimeType = string.Empty;
            VirusInfo = string.Empty;
        }

        /// <summary>
        /// Gets or sets a string message database name
        /// </summary>
        public string DatabaseName { get; set; }

        /// <summary>
        /// Gets or sets a string mailbox name
        /// </summary>
        public string MailboxName { get; set; }

        /// <summary>
        /// Gets or sets a string folder name
        /// </summary>
        public string FolderName { get; set; }

        /// <summary>
        /// Gets or sets a string URL name
        /// </summary>
        public string UrlName { get; set; }

        /// <summary>
        /// Gets or sets a string name that represents a sender
        /// </summary>
        public string SentRepresentingName { get; set; }

        /// <summary>
        /// Gets or sets a string email address of a recipient
        /// </summary>
        public string ReceivedByEmailAddress { get; set; }

        /// <summary>
        /// Gets or sets a string display name
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets a string file name
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets a message part type that indentifies whether a message is a body or an attachment
        /// </summary>
        public MessagePartType PartType { get; set; }

        /// <summary>
        /// Gets or sets a string MIME type
        /// </summary>
        public string MimeType { get; set; }

        /// <summary>
        /// Gets or sets a message codepage that is null if it is unicode
        /// </summary>
        public int? Codepage { get; set; }

        /// <summary>
        /// Gets or sets a string virus info represents a detected virus by VSAPI message
        /// </summary>
        public string VirusInfo { get; set; }
    }


    /// <summary>
    /// Extensions for work with vsapi messages
    /// </summary>
    public static class VsapiMessageExtentions
    {
        /// <summary>
        /// Retrieves a codepage from a message. 
        /// </summary>
        /// <param name="message">A <see cref="IVsapiMessage">message to update</see> to update</param>
        /// <returns>A number of the codepage</returns>
        public static int GetCodepage(this IVsapiMessage message)
        {
            AdvancedGuard.CheckValuesNotNull(new { message });
            // A null codepage means Unicode, which maps to the UTF-16 codepage number 1200.
            return message.Codepage ?? System.Text.Encoding.Unicode.CodePage;
        }               

        /// <summary>
        /// Retrieves a collection of recipient email addresses
        /// </summary>
        /// <param name="message">A <see cref="IVsapiMessage">message</see> to get recipients from</param>
        /// <returns>A collection of the recipient email addresses; a collection must be not empty and not null</returns>
        public static IEnumerable<string> GetRecipientAddresses(this IVsapiMessage message)
        {
            AdvancedGuard.CheckValuesNotNull(new { message });
            // This always returns exactly two entries, the recipient address and then the mailbox
            // name; either one may be an empty string.
            return new[] { message.ReceivedByEmailAddress, message.MailboxName };
        }
    }
}
