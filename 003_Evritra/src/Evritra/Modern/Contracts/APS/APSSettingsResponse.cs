/*
 * Defines the flat APS settings response: a SettingList wrapper element holding Setting children.
 * Its nested Setting type is distinct from the request's Setting class of the same name.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.APS
{
    public class APSSettingsResponse
    {
        [XmlArray("SettingList")]
        [XmlArrayItem("Setting", typeof(Setting))]
        [JsonProperty("SettingList")]
        public List<Setting> SettingList { get; set; }

        public APSSettingsResponse()
        {
            // Starting with an empty list lets callers add entries straight away.
            this.SettingList = new List<Setting>();
        }
        /// <summary>
        /// Setting
        /// </summary>
        public class Setting
        {
            [XmlAttribute("key")]
            [JsonProperty("key")]
            public string Key { get; set; }

            [XmlText]
            [JsonProperty("value")]
            public string Value { get; set; }

            public Setting()
            {
                Key = string.Empty;
                // false.ToString() yields "False", so an unfilled setting reads as that text.
                Value = false.ToString();
            }
        }
    }
}
