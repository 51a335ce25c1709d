/*
 * Response body for CTemp settings, plus the SettingList and Setting types the request shares,
 * each mapped for both XML and JSON. In XML each Setting becomes its own repeated element with key
 * and preview as attributes and value as text, for example
 * <CTempSettingsResponse><CTempSettings><Settings key="k"
 * preview="p">v</Settings></CTempSettings></CTempSettingsResponse>.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace VisionProtectionContract
{
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class CTempSettingsResponse
    {
        [XmlElement("CTempSettings", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [JsonProperty("cTempSettings")]
        public SettingList List { get; set; }
    }

    [XmlType(AnonymousType = true)]
    public sealed class SettingList
    {
        public SettingList()
        {
            Items = new List<Setting>();
        }

        [XmlElement("Settings", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
        [JsonProperty("settings")]
        public List<Setting> Items { get; set; }
    }

    [XmlType(AnonymousType = true)]
    public sealed class Setting
    {
        public Setting()
        {
            key = string.Empty;
            preview = string.Empty;
            value = string.Empty;
        }

        /// <summary>
        /// With no JsonProperty here, JSON uses the property names key, preview and value as
        /// written.
        /// </summary>
        [XmlAttribute]
        public string key { get; set; }

        [XmlAttribute]
        public string preview { get; set; }

        [XmlText]
        public string value { get; set; }
    }
}
