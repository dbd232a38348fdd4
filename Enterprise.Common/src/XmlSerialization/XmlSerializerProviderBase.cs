/*
 * Base for serializer providers: a handler mapping a Type to an IXmlSerializer.
 */
using Enterprise.Common.Patterns;

namespace Enterprise.Common.XmlSerialization
{
    public abstract class XmlSerializerProviderBase : HandlerBase<System.Type, IXmlSerializer>, IXmlSerializerProvider
    {

    }
}
