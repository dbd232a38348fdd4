using BusinessRules.Scanning;
using Configuration.SecurityForExchange.Antivirus;

namespace BusinessRules.Antivirus
{
    /// <summary>
    /// Exchange AV filters settings
    /// </summary>
    public class TransportAntivirusSettings : AntivirusSettings
    {
        /// <summary>
        /// Gets or sets a value indicating whether to add additional headers
        /// </summary>
        public bool AddXHeaders { get; set; }

        /// <summary>
        /// Gets or sets subject prefix for Scanned Virus Found notification message
        /// </summary>
        public bool AddSubjectPrefix { get; set; }

        /// <summary>
        /// Gets or sets subject prefix for object deleted messages
        /// </summary>
        public string ObjectDeletedSubjectPrefix { get; set; }

        /// <summary>
        /// Gets or sets transport general settings
        /// </summary>
        public ITransportAntivirusGeneralSettings TransportGeneralSettings
        {
            // The cast fails if GeneralSettings was set through the base class to an object that
            // is not transport-typed.
            get { return (ITransportAntivirusGeneralSettings)GeneralSettings; }
            set { GeneralSettings = value; }
        }

        /// <summary>
        /// Gets or sets transport action settings
        /// </summary>
        public ITransportAntivirusActionSettings TransportActionSettings
        {
            // This views the same storage as ActionSettings, so setting either one replaces the
            // other.
            get { return (ITransportAntivirusActionSettings)ActionSettings; }
            set { ActionSettings = value; }
        }
    }
}
