/*
 * Holds the settings an antivirus scan works with and decides whether a file name falls under the
 * configured exclusion masks. The masks come from ExclusionSettings, become regular expressions
 * only when the mask list is enabled, and are tested in order until one matches. The mailbox
 * subclass adds typed views over the same general and action settings rather than separate
 * storage.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Configuration.SecurityForExchange.Antivirus;
using Enterprise.Common;
using Enterprise.Common.Text;
using Enterprise.Configuration.Subsets.Antivirus;

namespace BusinessRules.Antivirus
{
    public abstract class AntivirusSettings
    {

        public IAntivirusGeneralSettings GeneralSettings { get; set; }

        public IAntivirusActionSettings ActionSettings { get; set; }

        public IAntivirusExclusionSettings3 ExclusionSettings { get; set; }

        public IGroupExpandedAntivirusUserScanExclusions ExcludedEmailAddressesSettings { get; set; }

        public AntivirusPerformanceSettings PerformanceSettings { get; set; }

        public Enterprise.Configuration.Subsets.Updates.IAntivirusUpdateStatusSubset UpdateStatus { get; set; }

        public InterceptorContext.FilterAction ErrorFilterAction { get; set; }

        public InterceptorContext.FilterAction TimeoutFilterAction { get; set; }

        /// <summary>
        /// Select is deferred, so every enumeration builds the regexes again from the current mask
        /// list. That includes every ShouldFileBeExcluded call. A disabled list yields an empty
        /// array. ExclusionSettings must be set before this is read.
        /// </summary>
        internal IEnumerable<Regex> FileMasksToExclude
        {
            get
            {
                IAntivirusExcludedFileMasksSettings excludedFileMasksSettings = ExclusionSettings.ExcludedFileMasks;
                return !excludedFileMasksSettings.Enabled ? new Regex[0]
                       : excludedFileMasksSettings.List.Select(fileMask => WildcardPatternFactory.Create(fileMask.Item));
            }
        }

        /// <summary>
        /// Returns false when the list is disabled or empty; Any stops at the first mask that
        /// matches.
        /// </summary>
        internal bool ShouldFileBeExcluded(string fileName)
        {
            Guard.CheckNotNull(fileName, "fileName");
            return FileMasksToExclude.Any(fileMask => fileMask.IsMatch(fileName));
        }
    }

    public class MailboxAntivirusSettings : AntivirusSettings
    {
        /// <summary>
        /// The getter casts the shared GeneralSettings value, so it throws InvalidCastException
        /// when that value does not implement the mailbox interface.
        /// </summary>
        public IMailboxAntivirusGeneralSettings MailboxGeneralSettings
        {
            get { return (IMailboxAntivirusGeneralSettings)GeneralSettings; }
            set { GeneralSettings = value; }
        }

        public IMailboxAntivirusActionSettings MailboxActionSettings
        {
            get { return (IMailboxAntivirusActionSettings)ActionSettings; }
            set { ActionSettings = value; }
        }
    }
}
