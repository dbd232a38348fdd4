/*
 * Holds the state of one antivirus scan of a message: the message, its stored content, an optional
 * original copy, and the results recorded later. The subject is read once in the constructor, so
 * OriginalSubject keeps that value even if Message.Subject changes afterwards. ScanResult,
 * FilterAction, WasBackuped and ScanningTime can be set after construction, and Objects hands out
 * one list that callers fill in place.
 */
namespace BusinessRules.Antivirus
{
    public class AntivirusMessageScanContext<TMessage> : IAntivirusMessageScanContext<TMessage, AntivirusScannerService.AntivirusScannerResult>
        where TMessage : InterceptorContext.IMessage, new()
    {
        /// <summary>
        /// Created once with the context and returned by Objects on every read, so there is no
        /// setter and descriptions are added to this same list.
        /// </summary>
        private readonly System.Collections.Generic.ICollection<ScannedObjectDescription> _objects = new System.Collections.Generic.List<ScannedObjectDescription>();

        public AntivirusMessageScanContext(
            TMessage message,
            Enterprise.ObjectStore.IStoreObject content, 
            Enterprise.ObjectStore.IStoreObject originalCopy,
            System.TimeSpan scanningTime)
        {
            // Only message and content go to the null check; originalCopy is not passed, so it may
            // be null.
            Enterprise.Common.AdvancedGuard.CheckValuesNotNull(new { Message = message, Content = content });

            Message = message;
            Content = content;
            OriginalCopy = originalCopy;
            OriginalSubject = Message.Subject;
            ScanningTime = scanningTime;
        }

        public TMessage Message { get; private set; }
        public Enterprise.ObjectStore.IStoreObject Content { get; private set; }
        public Enterprise.ObjectStore.IStoreObject OriginalCopy { get; private set; }
        public string OriginalSubject { get; private set; }
        public AntivirusScannerService.AntivirusScannerResult ScanResult { get; set; }
        public InterceptorContext.FilterAction FilterAction { get; set; }
        public bool WasBackuped { get; set; }
        public System.TimeSpan ScanningTime { get; set; }

        public System.Collections.Generic.ICollection<ScannedObjectDescription> Objects { get { return _objects; } }
    }
}
