/*
 * Shared logic for recording a processed message. WriteMessageProcessed gathers the message
 * fields, filter action, scan time, verdict, current local time and handler name into one
 * ScanningLoggerMessage. It adds the subclass's file name and object type. It then writes that
 * record to the CSV logger, followed by the subclass's component-log entry. WriteBasesCorrupted
 * writes a plain text event straight to the component logger.
 */
using System;
using Enterprise.Common;
using Enterprise.Common.Logging;

namespace BusinessRules.Scanning.Logging
{
    public abstract class ScanningLoggerBase<TMessage, TScanResult> : IScanningLogger<TMessage, TScanResult>
        where TMessage : class, InterceptorContext.IMessage
    {
        private readonly ICsvDataLogger<ScanningLoggerMessage> _csvFileDataLogger;

        protected ScanningLoggerBase(IComponentLogger<ScanningLoggerEvents> componentLogger, string handlerName,
                                     ICurrentTimeProvider currentTimeProvider,
                                     ICsvDataLogger<ScanningLoggerMessage> csvFileDataLogger,
                                     string messageProcessedText)
        {
            ComponentLogger = Guard.GetNotNull(componentLogger, "componentLogger");
            // HandlerName is assigned inside the check, so the property is already set when the
            // name is tested for emptiness.
            Guard.CheckNotEmpty(HandlerName = handlerName, "handlerName");
            AdvancedGuard.CheckValuesNotNull(new
                {
                    currentTimeProvider,
                    csvFileDataLogger,
                    messageProcessedText
                });

            CurrentTimeProvider = currentTimeProvider;
            _csvFileDataLogger = csvFileDataLogger;
            // Kept as a format string for subclasses; TransportScanningLogger fills {0} to {4}
            // with the sender, recipients, subject, verdict and action.
            MessageProcessedText = messageProcessedText;
        }

        protected IComponentLogger<ScanningLoggerEvents> ComponentLogger { get; private set; }

        protected string HandlerName { get; set; }
        protected ICurrentTimeProvider CurrentTimeProvider { get; set; }
        protected string MessageProcessedText { get; private set; }

        public void WriteMessageProcessed(IMessageScanContext<TMessage, TScanResult> scanningContext,
                                          DateTime? baseIssueDate,
                                          string verdict)
        {
            // Sender, size, subject, submit time and recipients come from the message through the
            // constructor; the initializer sets everything else.
            var loggerMessage = new ScanningLoggerMessage(scanningContext.Message)
                {
                    ActionPerformed =
                        scanningContext.FilterAction.ToString(),
                    BaseIssueDate =
                        baseIssueDate,
                    ScanningTime
                        = scanningContext.ScanningTime,
                    Verdict = verdict,
                    ProcessingLocalTime = CurrentTimeProvider.GetCurrentLocalTime(),
                    FileName = GetFileName(scanningContext.Message),
                    HandlerName = HandlerName,
                    Type = GetMessageType(scanningContext)
                };

            // The CSV record is written first, so if that write throws, no component-log entry is
            // written for this message.
            WriteCsvLogger(loggerMessage);
            WriteComponentLogger(loggerMessage);
        }

        public void WriteBasesCorrupted(string message)
        {
            // An empty message is rejected before anything is logged.
            Guard.CheckNotEmpty(message, "message");

            ComponentLogger.Write(message, ScanningLoggerEvents.BasesCorrupted);
        }

        private void WriteCsvLogger(ScanningLoggerMessage message)
        {
            AdvancedGuard.CheckValuesNotNull(new {message});

            _csvFileDataLogger.Write(message);
        }

        protected abstract void WriteComponentLogger(ScanningLoggerMessage message);
        protected abstract ScanningObjectType GetMessageType(IMessageScanContext<TMessage, TScanResult> scanningContext);

        /// <summary>
        /// The scanned part's file name; a message that is not a file part has none.
        /// </summary>
        protected virtual string GetFileName(TMessage message)
        {
            // The base returns null, so FileName stays null in the logged record unless a subclass
            // overrides this.
            return null;
        }
    }
}
