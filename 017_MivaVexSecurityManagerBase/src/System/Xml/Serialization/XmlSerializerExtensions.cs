/*
 * Serializes an object to an XML string through a StringWriter, whose UTF-16 encoding is the one
 * the XML declaration names.
 */
using System.IO;
using System.Xml.Serialization;

namespace System.Xml.Serialization
{
    public static class XmlSerializerExtensions
    {
        public static string SerializeToString(this XmlSerializer serializer, object source)
        {
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, source);
                return writer.ToString();
            }
        }
    }
}
