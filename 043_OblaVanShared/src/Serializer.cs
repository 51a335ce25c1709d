/*
 * Converts objects to and from XML strings. Serializer is the public entry point and always uses
 * XmlStringSerializer, which is built on XmlSerializer. DataContractStringSerializer offers the
 * same pair of methods built on DataContractSerializer, for types described as data contracts.
 * Both read with the same XmlReader settings and write with the same XmlWriter settings.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace OblaVan.Shared
{
    public static class Serializer
    {
        public static T Deserialize<T>(string xml)
        {
            return XmlStringSerializer.Deserialize<T>(xml);
        }

        public static string Serialize<T>(T instance)
        {
            return XmlStringSerializer.Serialize(instance);
        }
    }

    public static class DataContractStringSerializer
    {
        public static T Deserialize<T>(string xml)
        {
            T obj = default(T);
            // DTDs are ignored and no resolver is set, so external references are not fetched.
            // CheckCharacters false lets characters that are invalid in XML pass instead of
            // throwing, and whitespace-only nodes are skipped.
            XmlReaderSettings readerSettings = new XmlReaderSettings()
            {
                DtdProcessing = DtdProcessing.Ignore,
                XmlResolver = null,
                CheckCharacters = false,
                IgnoreWhitespace = true
            };

            using (StringReader sr = new StringReader(xml))
            {
                using (XmlReader reader = XmlReader.Create(sr, readerSettings))
                {
                    DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                    // ReadObject expects the root name and namespace of T's data contract and
                    // throws when they differ.
                    obj = (T)serializer.ReadObject(reader);
                }
            }
            return obj;
        }
        public static string Serialize<T>(T instance)
        {
            string str = null;
            // With PreserveObjectReferences false, each shared reference is written as a separate
            // copy, and a cycle in the object graph makes WriteObject throw.
            DataContractSerializerSettings settings = new DataContractSerializerSettings
            {
                PreserveObjectReferences = false
            };
            // Indented output with an XML declaration; line breaks inside text are written as
            // character references so they survive a read back. Because the writer wraps a
            // StringWriter, the Encoding setting does not choose the output encoding; the
            // declaration follows the StringWriter, which reports UTF-16.
            XmlWriterSettings writerSettings = new XmlWriterSettings()
            {
                Indent = true,
                OmitXmlDeclaration = false,
                NewLineHandling = NewLineHandling.Entitize,
                Encoding = new UTF8Encoding(false, false),
            };

            using (StringWriter sw = new StringWriter())
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(T), settings);
                using (XmlWriter xmlWriter = XmlWriter.Create(sw, writerSettings))
                {
                    serializer.WriteObject(xmlWriter, instance);
                }
                // Read after the XmlWriter is disposed, so its buffered output has been flushed
                // into the StringWriter.
                str = sw.ToString();
            }

            return str;
        }

    }

    internal static class XmlStringSerializer
    {
        public static T Deserialize<T>(string xml)
        {
            T obj = default(T);
            XmlReaderSettings readerSettings = new XmlReaderSettings()
            {
                DtdProcessing = DtdProcessing.Ignore,
                XmlResolver = null,
                CheckCharacters = false,
                IgnoreWhitespace = true
            };

            using (StringReader sr = new StringReader(xml))
            {
                using (XmlReader reader = XmlReader.Create(sr, readerSettings))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    // XmlSerializer needs T to be public with a parameterless constructor; XML
                    // that does not match T makes Deserialize throw InvalidOperationException.
                    obj = (T)serializer.Deserialize(reader);
                }
            }
            return obj;
        }
        internal static string Serialize<T>(T instance)
        {
            string str = null;
            XmlWriterSettings writerSettings = new XmlWriterSettings()
            {
                Indent = true,
                OmitXmlDeclaration = false,
                NewLineHandling = NewLineHandling.Entitize,
                Encoding = new UTF8Encoding(false, false),
            };

            using (StringWriter sw = new StringWriter())
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                using (XmlWriter xmlWriter = XmlWriter.Create(sw, writerSettings))
                {
                    serializer.Serialize(xmlWriter, instance);
                }
                // Read after the XmlWriter is disposed, so all output has been flushed.
                str = sw.ToString();
            }

            return str;
        }
    }

}
