/*
 * Writes one log entry for each engine event recorded in a message's scan result, for any message
 * type. Error events go to LogErrorEvent and are logged under the ErrorOccured event with their
 * object name and error code. Every other event is logged at Notification severity with its type
 * name and text. Both kinds of entry also carry the message subject, sender, recipients and submit
 * time, filled into format strings that are set through properties.
 */
using BusinessRules.Antivirus.AntivirusScannerService;
using EngineEvents = BusinessRules.Antivirus.AntivirusScannerService.EngineEvents;
using Enterprise.Common;
using Enterprise.Common.Logging;
using InterceptorContext;

namespace BusinessRules.Antivirus.ScanningTaskEventHandlers
{
    public class AntivirusEngineLogger<TMessage> where TMessage : IMessage
    {
        private readonly IComponentLogger<AntivirusEngineLoggerEvents> _componentLogger;
        
        public AntivirusEngineLogger(IComponentLogger<AntivirusEngineLoggerEvents> componentLogger)
        {
            _componentLogger = Guard.GetNotNull(componentLogger, "componentLogger");
        }

        public void OnMessageScanned(IAntivirusMessageScanContext<TMessage, AntivirusScannerResult> scanContext)
        {
            // An empty EngineEvents collection writes nothing.
            foreach (var engineEvent in scanContext.ScanResult.EngineEvents)
            {
                if (engineEvent is EngineEvents.ErrorOccuredEvent)
                {
                    LogErrorEvent(scanContext, (EngineEvents.ErrorOccuredEvent)engineEvent);
                }
                else
                {
                    LogCommonEvent(scanContext, engineEvent);
                }
            }
        }

        private void LogCommonEvent(IAntivirusMessageScanContext<TMessage, AntivirusScannerResult> scanContext, EngineEvents.EngineEventBase engineEvent)
        {
            // EventRaisedMessageFormat placeholders: {0} event type name, {1} the event itself,
            // {2} object name, {3} subject, {4} sender, {5} recipients, {6} submit time; a null
            // format yields an empty entry.
            var content = string.Format(
                 EventRaisedMessageFormat ?? string.Empty,
                 engineEvent.GetType().Name,
                 engineEvent,
                 engineEvent.ObjectName,
                 scanContext.Message.Subject,
                 scanContext.Message.From,
                 scanContext.Message.AllRecipientEmailAddresses,
                 scanContext.Message.SubmitTime);
            _componentLogger.Write(EventSeverity.Notification, content);
        }

        private void LogErrorEvent(IAntivirusMessageScanContext<TMessage, AntivirusScannerResult> scanContext, EngineEvents.ErrorOccuredEvent errorEvent)
        {
            // ErrorMessageFormat placeholders: {0} object name, {1} error code, {2} subject, {3}
            // sender, {4} recipients, {5} submit time; a null format yields an empty entry.
            _componentLogger.Write(
                string.Format(
                    ErrorMessageFormat ?? string.Empty,
                    errorEvent.ObjectName,
                    errorEvent.ErrorCode,
                    scanContext.Message.Subject,
                    scanContext.Message.From,
                    scanContext.Message.AllRecipientEmailAddresses,
                    scanContext.Message.SubmitTime),
                AntivirusEngineLoggerEvents.ErrorOccured);
        }

        public string ErrorMessageFormat { get; set; }

        public string EventRaisedMessageFormat { get; set; }

        public AntivirusSettings AntivirusSettings { get; set; }
    }
}
