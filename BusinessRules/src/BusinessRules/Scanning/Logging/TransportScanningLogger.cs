/*
 * Scanning logger for transport mail: each processed message becomes one informational
 * component-log line built from MessageProcessedText, and every context is reported as an email.
 */
using Enterprise.Common;
using Enterprise.Common.Logging;

namespace BusinessRules.Scanning.Logging
{
    public class TransportScanningLogger<TMessage, TScanResult> : ScanningLoggerBase<TMessage, TScanResult>
        where TMessage : class, InterceptorContext.IMessage
    {
        public TransportScanningLogger(IComponentLogger<ScanningLoggerEvents> componentLogger, string handlerName,
                                       ICurrentTimeProvider currentTimeProvider,
                                       ICsvDataLogger<ScanningLoggerMessage> csvFileDataLogger,
                                       string messageProcessedText)
            : base(componentLogger, handlerName, currentTimeProvider, csvFileDataLogger, messageProcessedText)
        {
        }

        protected override void WriteComponentLogger(ScanningLoggerMessage message)
        {
            AdvancedGuard.CheckValuesNotNull(new {message});

            // MessageProcessedText receives five arguments in this order: sender, recipients,
            // subject, verdict, action. A placeholder above {4} makes string.Format throw
            // FormatException. Example: "{0} -> {1}: {3}" logs only the sender, recipients and
            // verdict.
            string packageInfo = string.Format(MessageProcessedText,
                                               message.From,
                                               message.To,
                                               message.Subject,
                                               message.Verdict,
                                               message.ActionPerformed);

            ComponentLogger.Write(EventSeverity.Informational, packageInfo);
        }

        protected override ScanningObjectType GetMessageType(IMessageScanContext<TMessage, TScanResult> scanningContext)
        {
            AdvancedGuard.CheckValuesNotNull(new {scanningContext});

            // The context is only null-checked; every non-null context reports Email.
            return ScanningObjectType.Email;
        }
    }
}
