/*
 * Forwards IXmlSerializer calls unchanged to one serializer, which must be non-null when the
 * adapter is built.
 */
using System.Xml;

namespace Enterprise.Common.XmlSerialization
{
    /// <summary>
    /// Lets a System.Xml.Serialization.XmlSerializer serve as an IXmlSerializer.
    /// </summary>
    public sealed class XmlSerializerAdapter : IXmlSerializer
    {
        private readonly System.Xml.Serialization.XmlSerializer _serializer;

        public XmlSerializerAdapter(System.Xml.Serialization.XmlSerializer serializer)
        {
            _serializer = serializer.GetNotNull("serializer");
        }

        public void Serialize(XmlWriter writer, object obj)
        {
            // Nothing is caught here, so a failure from the wrapped serializer reaches the caller
            // as it was thrown.
            _serializer.Serialize(writer, obj);
        }

        public object Deserialize(XmlReader reader)
        {
            return _serializer.Deserialize(reader);
        }
    }
}
