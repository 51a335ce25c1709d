/*
 * Key/value pair: in XML, a Setting element with a key attribute and the value as its text; in
 * JSON, key and value properties.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.Power
{
    [XmlRoot("Setting")]
    public sealed class Setting
    {
        /// <summary>
        /// Both properties start empty, so neither is null until a value is assigned.
        /// </summary>
        public Setting()
        {
            Key = string.Empty;
            Value = string.Empty;
        }

        [JsonProperty("key")]
        [XmlAttribute("key")]
        public string Key { get; set; }

        [JsonProperty("value")]
        [XmlText]
        public string Value { get; set; }
    }
}
