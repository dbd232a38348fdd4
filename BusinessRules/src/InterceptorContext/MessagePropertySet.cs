/*
 * Holds message properties as XML strings keyed by property name and moves them between the set
 * and a message object through reflection. ApplyTo writes the held values into a message.
 * ExtractChangedProperties compares a message with the set, or with a fresh instance for names the
 * set lacks, and returns a new set holding only the differing properties as their current XML.
 * Both use the same property filter and the same serializer provider, so a set extracted from one
 * message can be applied to another message of that type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Enterprise.Common;
using Enterprise.Common.XmlSerialization;

namespace InterceptorContext
{
    /// <summary>
    /// A message's properties by name, each held as the XML its type's serializer makes.
    /// </summary>
    public class MessagePropertySet
    {
        private readonly IDictionary<string, string> _properties;

        public MessagePropertySet(IDictionary<string, string> properties)
        {
            Guard.CheckNotNull(properties, "properties");

            // The copy detaches the set from the caller's dictionary and uses the default
            // comparer, so names are case-sensitive; the read-only wrapper makes Properties reject
            // changes.
            _properties = new ReadOnlyDictionary<string, string>(new Dictionary<string, string>(properties));
        }

        public static MessagePropertySet EmptySet
        {
            // A new instance on each call, so callers never share one.
            get { return new MessagePropertySet(new Dictionary<string, string>()); }
        }

        public IDictionary<string, string> Properties
        {
            get { return _properties; }
        }

        /// <summary>
        /// Sets each property of the message that the set holds; other properties keep their values.
        /// </summary>
        public IMessage ApplyTo(IMessage message, IXmlSerializerProvider xmlSerializerProvider)
        {
            AdvancedGuard.CheckValuesNotNull(new { message, xmlSerializerProvider });

            foreach (var property in GetProperties(message))
            {
                string xml;
                // Held names that match no property are ignored.
                if (_properties.TryGetValue(property.Name, out xml))
                {
                    property.SetValue(message, Deserialize(property.PropertyType, xml, xmlSerializerProvider), null);
                }
            }
            // The same message is returned, changed in place.
            return message;
        }

        /// <summary>
        /// The properties whose XML differs from the one this set holds (or, for a property it does not hold,
        /// from the value of a new message of the same type).
        /// </summary>
        public MessagePropertySet ExtractChangedProperties(IMessage message, IXmlSerializerProvider xmlSerializerProvider)
        {
            AdvancedGuard.CheckValuesNotNull(new { message, xmlSerializerProvider });

            // The message's type needs a public parameterless constructor; the fresh instance's
            // values are the baseline for names the set does not hold.
            var newMessage = Activator.CreateInstance(message.GetType());
            var changed = new Dictionary<string, string>();
            foreach (var property in GetProperties(message))
            {
                string xml;
                var original = _properties.TryGetValue(property.Name, out xml)
                    ? Deserialize(property.PropertyType, xml, xmlSerializerProvider)
                    : property.GetValue(newMessage, null);
                var current = Serialize(property.PropertyType, property.GetValue(message, null), xmlSerializerProvider);
                // Both sides go through the serializer, so held XML that differs only in
                // formatting is not a change. Example: held Subject a and message Subject b add
                // Subject with b's XML, while an unheld property still at its default is left out.
                if (current != Serialize(property.PropertyType, original, xmlSerializerProvider))
                {
                    changed.Add(property.Name, current);
                }
            }
            return new MessagePropertySet(changed);
        }

        private static IEnumerable<PropertyInfo> GetProperties(IMessage message)
        {
            // Indexers and read-only or write-only properties are skipped, because values are read
            // and written without index arguments.
            return message.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(property => property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0);
        }

        private static string Serialize(Type type, object value, IXmlSerializerProvider xmlSerializerProvider)
        {
            var text = new StringWriter();
            // Disposing the writer flushes it into the StringWriter before ToString is called; no
            // XML declaration is written.
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                xmlSerializerProvider.Handle(type).Serialize(writer, value);
            return text.ToString();
        }

        private static object Deserialize(Type type, string xml, IXmlSerializerProvider xmlSerializerProvider)
        {
            using (var reader = XmlReader.Create(new StringReader(xml)))
                return xmlSerializerProvider.Handle(type).Deserialize(reader);
        }
    }
}
