/*
 * Defines the display settings reply and the SettingList and Setting types it shares with the
 * request. In XML each Setting is written as a Setting element directly inside SettingList, with
 * key, enabled and errorCode as attributes and value as the element text; in JSON SettingList
 * holds a Setting array.
 */
using System.Xml.Serialization;
using Newtonsoft;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Evritra.Modern.Contracts.Display
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class DisplaySettingsResponse
    {
        [XmlElement("SettingList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [JsonProperty("SettingList")]
        public SettingList List { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public sealed class SettingList
    {
        public SettingList()
        {
            this.Items = new List<Setting>();
        }

        /// <summary>
        /// XmlElement on a list writes each item as its own Setting element straight under
        /// SettingList, with no extra wrapper element around the list.
        /// </summary>
        [XmlElement("Setting", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
        [JsonProperty("Setting")]
        public List<Setting> Items { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public sealed class Setting
    {
        /// <summary>
        /// key and value start empty, while enabled and errorCode start null, and XmlSerializer
        /// leaves null attributes out of the output.
        /// </summary>
        public Setting()
        {
            this.key = string.Empty;
            this.value = string.Empty;
        }

        [System.Xml.Serialization.XmlAttribute]
        public string key { get; set; }

        [System.Xml.Serialization.XmlText]
        public string value { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public string enabled { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public string errorCode { get; set; }
    }
}
