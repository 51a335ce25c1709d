using System.IO;
using System.Xml.Serialization;

namespace GenericMessagingAddin.Shared.Utilities.Services
{
    /// <summary>XML (de)serialization of config files and popup templates.</summary>
    public static class Serializer
    {
        public static T Deserialize<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
