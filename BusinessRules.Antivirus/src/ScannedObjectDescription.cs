using System;
using BusinessRules.Scanning;
using Enterprise.Common;
using InterceptorContext;
using Enterprise.Scanning.Antivirus;

namespace BusinessRules.Antivirus
{
    /// <summary>
    /// Описывает проверяемый объект антивирусного сервиса.
    /// </summary>
    public class ScannedObjectDescription
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScannedObjectDescription"/> class.
        /// </summary>
        /// <param name="objectName">Имя объекта, содержащего вирус.</param>
        public ScannedObjectDescription(string objectName)
            : this(objectName, String.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScannedObjectDescription"/> class.
        /// </summary>
        /// <param name="objectName">Имя объекта, содержащего вирус.</param>
        /// <param name="threatName">Имя вируса.</param>
        public ScannedObjectDescription(string objectName, string threatName)
        {
            // Both names must be non-null. The one-argument constructor stores an empty threat
            // name rather than null.
            ObjectName = Guard.GetNotNull(objectName, "objectName");
            // ThreatName has a public setter, so later assignments are not checked for null the
            // way the constructor argument is.
            ThreatName = Guard.GetNotNull(threatName, "threatName");
        }

        /// <summary>
        /// Gets the name of the scanned object.
        /// </summary>
        /// <value>The name of the object.</value>
        public string ObjectName { get; private set; } 

        /// <summary>
        /// Gets or sets the name of the detected threat.
        /// </summary>
        /// <value>The name of the threat.</value>
        public string ThreatName { get; set; }

        /// <summary>
        /// Gets or sets the type of the object.
        /// </summary>
        /// <value>The type of the object.</value>
        public ScannedObjectType ObjectType { get; set; }

        /// <summary>
        /// Gets or sets the scan action.
        /// </summary>
        /// <value>The scan action.</value>
        public ScannedObjectAction Action { get; set; }
    }
}
