using System.Xml.Serialization;

namespace BusinessRules.Scanning.Transport
{
	/// <summary>
	/// Class represents message headers which are added\will be added to original message.
	/// </summary>
    public class MessageHeader
    {
    	/// <summary>
    	/// The header is written as XML attributes named name and value.
    	/// </summary>
    	[XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("value")]
        public string Value { get; set; }
    }
}
