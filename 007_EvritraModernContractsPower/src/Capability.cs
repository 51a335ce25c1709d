using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.Power
{
    /// <summary>
    /// One capability as a name–value pair; the key is written as an XML attribute and the value as
    /// the element's text.
    /// </summary>
    [XmlRoot("Capability")]
    public sealed class Capability
    {
        /// <summary>
        /// Both fields start empty rather than null, so a pair with no key or text still compares
        /// and serializes without null checks.
        /// </summary>
        public Capability()
        {
            Key = string.Empty;
            Value = string.Empty;
        }

        /// <summary>
        /// Key name of the capability  
        /// </summary>
        [JsonProperty("key")]
        [XmlAttribute("key")]
        public string Key { get; set; }

        /// <summary>
        /// Capability value of the capability
        /// </summary>
        [JsonProperty("value")]
        [XmlText]
        public string Value { get; set; }
    }
}
