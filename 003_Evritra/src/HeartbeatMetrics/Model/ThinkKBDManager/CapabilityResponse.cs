/*
 * Models the KBDManager capability reply as JSON
 * {"CapabilityList":{"Items":[{"key":…,"value":…}]}}, with string keys and values.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace HeartbeatMetrics.Model.ThinkKBDManager
{
    public sealed class CapabilityResponse
    {
        [JsonProperty("CapabilityList")]
        public CapabilityList List { get; set; }
    }

    public class CapabilityList
    {
        [JsonProperty("Items")]
        public List<Capability> Items { get; set; }

        public CapabilityList()
        {
            Items = new List<Capability>();
        }
    }

    public class Capability
    {
        /// <summary>
        /// With no JsonProperty here, the lowercase property names themselves serve as the JSON
        /// names.
        /// </summary>
        public string key { get; set; }
        public string value { get; set; }
    }
}
