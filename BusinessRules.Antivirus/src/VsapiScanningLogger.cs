using BusinessRules.Antivirus.AntivirusScannerService;
using BusinessRules.Scanning;
using BusinessRules.Scanning.Logging;
using Enterprise.Common;
using Enterprise.Common.Logging;

namespace BusinessRules.Antivirus
{
    /// <summary>
    /// Represents a scanning logger for Vsapi message scanning
    /// </summary>
    public sealed class VsapiScanningLogger : ScanningLoggerBase<VsapiMessage, AntivirusScannerResult>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VsapiScanningLogger"/> class.
        /// </summary>
        /// <param name="componentLogger">The component logger</param>
        /// <param name="currentTimeProvider">Current time provider</param>
        /// <param name="csvFileDataLogger">Csv data logger</param>
        /// <param name="handlerName">Handler name</param>
        /// <param name="messageProcessedText">Log text</param>
        public VsapiScanningLogger(
            IComponentLogger<ScanningLoggerEvents> componentLogger, string handlerName, ICurrentTimeProvider currentTimeProvider,
            ICsvDataLogger<ScanningLoggerMessage> csvFileDataLogger, string messageProcessedText)
            : base(componentLogger, handlerName, currentTimeProvider, csvFileDataLogger, messageProcessedText)
        {
        }

        /// <summary>
        /// Writes a log record to the component logger
        /// </summary>
        /// <param name="message">Logger message</param>
        protected override void WriteComponentLogger(ScanningLoggerMessage message)
        {
            // The guard is applied before the format call, so a null record fails with the
            // parameter name.
            AdvancedGuard.CheckValuesNotNull(new { message });
            ComponentLogger.Write(
                Enterprise.Common.Logging.EventSeverity.Informational,
                string.Format(
                    MessageProcessedText, 
                    message.From, message.To, message.Subject, message.FileName, message.Verdict, message.ActionPerformed));
        }

        /// <summary>
        /// The VSAPI part's file name, for the log text and the CSV FileName column
        /// </summary>
        protected override string GetFileName(VsapiMessage message)
        {
            return message.FileName;
        }

        /// <summary>
        /// Computes a type of the message to log in
        /// </summary>
        /// <param name="scanningContext">Context of a scanned message</param>
        /// <returns>Scanning message type the message to log in</returns>
        protected override ScanningObjectType GetMessageType(IMessageScanContext<VsapiMessage, AntivirusScannerResult> scanningContext)
        {
            AdvancedGuard.CheckValuesNotNull(new { scanningContext });
            // Only body and attachment parts are supported; any other part type throws
            // NotImplementedException, so such a message cannot be logged.
            switch (scanningContext.Message.PartType)
            {
                case Mailbox.Scanner.MessagePartType.MessageBody:
                    return ScanningObjectType.Body;
                case Mailbox.Scanner.MessagePartType.MessageAttachment:
                    return ScanningObjectType.Attachment;
                default:
                    throw new System.NotImplementedException();
            }
        }
    }
}
