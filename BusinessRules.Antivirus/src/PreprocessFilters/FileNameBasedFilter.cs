using Enterprise.Configuration.Subsets.Antivirus;
using BusinessRules.Scanning;
using Mailbox.Scanner;
using InterceptorContext;

namespace BusinessRules.Antivirus.PreprocessFilters
{
    /// <summary>
    /// Фильтр, исключающий из проверки файлы по имени.
    /// </summary>
    public class FileNameBasedFilter : PreprocessFilter<VsapiMessage>
    {
        /// <summary>
        /// Only attachment parts are checked against the excluded names; other message parts are never
        /// skipped by this filter.
        /// </summary>
        protected override bool MustMessageBeSkipped(VsapiMessage message)
        {
            return message.PartType == MessagePartType.MessageAttachment && AntivirusSettings.ShouldFileBeExcluded(message.FileName);
        }

        public AntivirusSettings AntivirusSettings { get; set; }
    }
}
