using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Evritra.VantageService.Utilities.SerializeUtil
{
    /// <summary>
    /// XML text to and from objects through XmlSerializer; DTDs are ignored when reading.
    /// </summary>
    public static class XmlStringSerializer
    {
        public static string Serialize<T>(T instance)
        {
            var serializer = new XmlSerializer(instance?.GetType() ?? typeof(T));
            using (var writer = new Utf8StringWriter())
            {
                serializer.Serialize(writer, instance);
                return writer.ToString();
            }
        }

        public static T Deserialize<T>(string xml)
        {
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (var reader = XmlReader.Create(new StringReader(xml), settings))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        private sealed class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding => Encoding.UTF8;
        }
    }
}
