/*
 * Shapes a JSON capability reply as CapabilityResponse holding a CapabilityList that holds
 * key/value Capability pairs; the list starts empty, and CapabilityXMLConstant names the matching
 * XML tags.
 */
using Newtonsoft.Json;
using System.Collections.Generic;


namespace Evritra.Modern.Contracts.Display
{
    internal class CapabilityXMLConstant
    {
        public const string tagCapabilityList = "CapabilityList";
        public const string tagCapability = "Capability";
    }

    public class CapabilityResponse
    {
        [JsonProperty("CapabilityList")]
        public CapabilityList List { get; set; }
    }
    public class CapabilityList
    {
        public CapabilityList()
        {
            Items = new List<Capability>();
        }
        public List<Capability> Items { get; set; }
    }

    public class Capability
    {
        /// <summary>
        /// key and value carry no attributes, so their property names are used as the serialized
        /// names.
        /// </summary>
        public string key { get; set; }
        public string value { get; set; }
    }
}
