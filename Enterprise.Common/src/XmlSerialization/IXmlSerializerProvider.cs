/*
 * A handler from a Type to an IXmlSerializer, with no members of its own.
 */
using System;
using Enterprise.Common.Patterns;

namespace Enterprise.Common.XmlSerialization
{
    public interface IXmlSerializerProvider : IHandler<Type, IXmlSerializer>
    {
    }
}
