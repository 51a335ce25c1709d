/*
 * Defines a list of capabilities, where each Capability pairs a key with a text value and derives
 * a yes/no flag from that text. In XML the key is written as an attribute named key and the value
 * as the element's text, while JSON names the key key.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.Battery.Common
{
    public class CapabilityResponse
    {
        public List<Capability> CapabilityList { get; set; }
        public CapabilityResponse()
        {
            this.CapabilityList = new List<Capability>();
        }
    }

    public class Capability
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "key")]
        [JsonProperty(PropertyName = "key")]
        public string Key { get; set; }

        [System.Xml.Serialization.XmlText]
        public string Value { get; set; }

        /// <summary>
        /// Only a Value equal to True in any letter case counts, since true.ToString() yields True.
        /// So true and TRUE give true, while null, empty, 1 or yes give false.
        /// </summary>
        public bool IsCapable
        {
            get
            {
                if (string.IsNullOrEmpty(this.Value))
                {
                    return false;
                }

                if (string.Equals(this.Value, true.ToString(), System.StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Value starts as False, so a new entry reports not capable until Value is set.
        /// </summary>
        public Capability()
        {
            this.Key = string.Empty;
            this.Value = false.ToString();
        }
    }
}
