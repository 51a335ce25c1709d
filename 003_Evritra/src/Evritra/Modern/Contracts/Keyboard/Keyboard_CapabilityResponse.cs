/*
 * Keyboard capability reply: reservedInformation plus a capabilityList whose Items hold key/value
 * Capability pairs and start as an empty list.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
namespace Evritra.Modern.Contracts.Keyboard
{
    internal class CapabilityXMLConstant
    {
        public const string tagCapabilityList = "CapabilityList";
        public const string tagCapability = "Capability";
    }

    public class CapabilityResponse
    {
        [JsonProperty("reservedInformation")]
        public ReservedInformation reservedInformation { get; set; }


        [JsonProperty("capabilityList")]
        public CapabilityList List { get; set; }
    }
    public class CapabilityList
    {
        public CapabilityList()
        {
            Items = new List<Capability>();
        }
        /// <summary>
        /// Items has no JsonProperty, so in JSON the array is named Items, unlike the camel-case
        /// names on the other members.
        /// </summary>
        public List<Capability> Items { get; set; }
    }

    public class Capability
    {
        /// <summary>
        /// In XML key is an attribute and value the element text, unlike the display Capability,
        /// which has no XML attributes.
        /// </summary>
        [JsonProperty("key")]
        [System.Xml.Serialization.XmlAttribute]
        public string key { get; set; }

        [JsonProperty("value")]
        [System.Xml.Serialization.XmlText]
        public string value { get; set; }
    }
}
