/*
 * Writes an object to an XmlWriter and reads an untyped object back from an XmlReader.
 */
using System.Xml;

namespace Enterprise.Common.XmlSerialization
{
	public interface IXmlSerializer
	{
		void Serialize(XmlWriter writer, object obj);
		object Deserialize(XmlReader reader);
	}
}
