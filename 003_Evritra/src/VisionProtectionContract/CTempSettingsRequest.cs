/*
 * Request body for setting CTemp values: one SettingList, written as the "CTempSettings" XML
 * element or the "cTempSettings" JSON property, using the SettingList type declared beside
 * CTempSettingsResponse.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace VisionProtectionContract
{
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class CTempSettingsRequest
    {
        [XmlElement("CTempSettings", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [JsonProperty("cTempSettings")]
        public SettingList List { get; set; }
    }
}
