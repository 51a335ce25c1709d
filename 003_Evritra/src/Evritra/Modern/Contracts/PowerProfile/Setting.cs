/*
 * Holds one key/value pair of the power-profile list. In XML the key is the "key" attribute and
 * the value is the element text; in JSON they appear as "key" and "Value". Both start as empty
 * strings.
 */
namespace Evritra.Modern.Contracts.PowerProfile
{
    using System.Xml.Serialization;
    using Newtonsoft.Json;

    [XmlRoot(ElementName = "Setting")]
    public sealed class Setting
    {        
        public Setting()
        {
            Key = string.Empty;
            Value = string.Empty;
        }

        /// <summary>
        /// key
        /// </summary>
        [XmlAttribute("key")]
        [JsonProperty("key")]
        public string Key
        {
            get;
            set;
        }

        /// <summary>
        /// setting value
        /// </summary>
        [XmlText]
        public string Value
        {
            get;
            set;
        }
    }
}
