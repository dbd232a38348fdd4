/*
 * Serializer provider that accepts every type and, on each GuardedHandle call, wraps a newly built
 * XmlSerializer in an XmlSerializerAdapter.
 */
using Enterprise.Common.Patterns;
using System;
using System.Xml.Serialization;

namespace Enterprise.Common.XmlSerialization
{
    public sealed class RunTimeGenerationXmlSerializerProvider : XmlSerializerProviderBase
    {
        public override bool CanHandle(Type targetType)
        {
            return true;
        }

        protected override IXmlSerializer GuardedHandle(Type targetType)
        {
            // The XmlSerializer(Type) constructor generates serialization code at run time;
            // nothing here caches the result.
            return new XmlSerializerAdapter(
                new System.Xml.Serialization.XmlSerializer(targetType)
                );
        }
    }
}
