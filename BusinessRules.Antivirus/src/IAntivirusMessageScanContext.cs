using System.Collections.Generic;
using BusinessRules.Scanning;

namespace BusinessRules.Antivirus
{
    /// <summary>
    /// A scanned message context to use in backup facility
    /// </summary>
    /// <typeparam name="TMessage">A type of message to scan</typeparam>
    /// <typeparam name="TScanResult">Scan result type</typeparam>
    public interface IAntivirusMessageScanContext<TMessage, TScanResult> : IMessageScanContext<TMessage, TScanResult>
    {
        /// <summary>
        /// Gets a set of objects affected during the scanning of current message
        /// </summary>
        ICollection<ScannedObjectDescription> Objects { get; }

        /// <summary>
        /// Gets an original value of the message subject
        /// </summary>
        string OriginalSubject { get; }
    }
}
