using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PowerProfile
{
    /// <summary>
    /// Power setting.
    /// </summary>
    [XmlRoot(ElementName = "Setting")]
    public sealed class Setting
    {
        /// <summary>
        /// Constructor of Setting.
        /// </summary>
        public Setting()
        {
            // Both start empty rather than null. The response getter appends to Value and the
            // setter calls Trim and Split on it, and none of these are done against null.
            Key = string.Empty;
            Value = string.Empty;
        }

        /// <summary>
        /// Setting key.
        /// </summary>
        [JsonProperty("key")]
        [XmlAttribute("key")]
        public string Key { get; set; }

        /// <summary>
        /// Setting value.
        /// </summary>
        [JsonProperty("value")]
        [XmlText]
        public string Value { get; set; }
    }
}
