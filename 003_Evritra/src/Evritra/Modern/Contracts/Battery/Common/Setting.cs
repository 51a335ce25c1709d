/*
 * Defines a key/value Setting and a GenericSettingsList wrapper for battery contracts; both
 * constructors start from non-null values.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.Battery.Common
{
    public class Setting
    {
        [XmlAttribute(AttributeName = "key")]
        [JsonProperty("key")]
        public string Key { get; set; }

        /// <summary>
        /// Without a JsonProperty, the JSON name stays "Value" while the key is written as "key".
        /// </summary>
        [XmlText()]
        public string Value { get; set; }

        public Setting()
        {
            Key = string.Empty;
            Value = string.Empty;
        }

        public Setting(string key, string val)
        {
            this.Key = key;
            this.Value = val;
        }
    }

    public class GenericSettingsList
    {
        public System.Collections.Generic.List<Setting> SettingList { get; set; }

        /// <summary>
        /// The list starts empty, so a new object serializes with no settings rather than null.
        /// </summary>
        public GenericSettingsList()
        {
            SettingList = new System.Collections.Generic.List<Setting>();
        }
    }
}
