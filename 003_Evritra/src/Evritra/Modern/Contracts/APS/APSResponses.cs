using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.APS
{
    /// <summary>
    /// Capability List
    /// added for the optimization of VCS request time
    /// </summary>
    public class CapabilityResponse
    {
        /// <summary>
        /// Serialized as a CapabilityList element holding one Capability element per entry.
        /// </summary>
        [XmlArray("CapabilityList")]
        [XmlArrayItem("Capability", typeof(Capability))]
        [JsonProperty("CapabilityList")]
        public List<Capability> CapabilityList { get; set; }

        public CapabilityResponse()
        {
            CapabilityList = new List<Capability>();
        }
    }

    public class Capability
    {
        [XmlAttribute("key")]
        [JsonProperty("key")]
        public string Key { get; set; }

        [XmlText]
        [JsonProperty("value")]
        public string Value { get; set; }

        /// <summary>
        /// An unset capability reads as "False", the default text of bool.ToString.
        /// </summary>
        public Capability()
        {
            Key = string.Empty;
            Value = false.ToString();
        }
    }

    /// <summary>
    /// Common Response for both Get and Set API operation
    /// As 0 for "Success", else error
    /// </summary>
    public class CommonResponse
    {
        /// <summary>
        /// The same string maps to the ErrorCode attribute in XML and the ErrorCode property in
        /// JSON.
        /// </summary>
        [XmlAttribute("ErrorCode")]
        [JsonProperty("ErrorCode")]
        public string Value { get; set; }
    }
}
