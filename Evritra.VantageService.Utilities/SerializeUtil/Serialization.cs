using Newtonsoft.Json;

namespace Evritra.VantageService.Utilities.SerializeUtil
{
    /// <summary>
    /// Base of the serializable types: JSON through Newtonsoft.Json, XML through XmlSerializer.
    /// T need not derive from this class (Serialization&lt;X&gt;.FromXml works for any X).
    /// </summary>
    public abstract class Serialization<T>
    {
        public static T FromJson(string jsonPayload)
        {
            return JsonConvert.DeserializeObject<T>(jsonPayload);
        }

        public static T FromXml(string xmlPayload)
        {
            return XmlStringSerializer.Deserialize<T>(xmlPayload);
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public string ToIntentedJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        public string ToXml()
        {
            return XmlStringSerializer.Serialize((T)(object)this);
        }
    }
}
