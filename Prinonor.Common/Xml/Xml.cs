/*
 * Turns strings into objects and objects into strings with XmlSerializer; the type is given either
 * generically or as a Type.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Prinonor.Common.Xml
{
    public static class Xml
    {
        static XmlSerializer SerializerForType(System.Type type)
        {
            // A new serializer is built on every call; nothing is cached.
            return new XmlSerializer(type);
        }

        public static T Parse<T>(string input)
        {
            return (T) Parse(typeof(T), input);
        }

        public static object Parse(System.Type type, string input)
        {
            var reader = new StringReader(input);
            // With DTDs prohibited and no resolver, input that contains a DOCTYPE raises
            // XmlException instead of being expanded.
            var xmlReader = XmlReader.Create(reader, new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null
            });
            return SerializerForType(type).Deserialize(xmlReader);
        }

        public static string Write<T>(T obj)
        {
            return Write(typeof(T), obj);
        }

        public static string Write(System.Type type, object obj)
        {
            // A StringWriter reports UTF-16 as its encoding, so the XML declaration written says
            // utf-16.
            var writer = new StringWriter();
            var xmlWriter = XmlWriter.Create(writer);
            SerializerForType(type).Serialize(xmlWriter, obj);
            return writer.ToString();
        }
    }
}
