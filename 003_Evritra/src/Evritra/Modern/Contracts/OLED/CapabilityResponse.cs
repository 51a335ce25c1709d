/*
 * JSON shape of a capability reply: one list under the "CapabilityList" property, holding
 * key/value Capability entries, with Items created empty when a CapabilityList is built in code.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Evritra.Modern.Contracts.OLED
{
    public class CapabilityResponse
    {
        [JsonProperty(CapabilityXMLConstant.tagCapabilityList)]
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
        public string key { get; set; }
        public string value { get; set; }
    }
}
