using System.CodeDom.Compiler;
using System.Xml.Serialization;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.Keyboard
{
    /// <remarks/>
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class KeyboardSettingsResponse : Serialization<KeyboardSettingsResponse>
    {
        /// <remarks/>
        [XmlElement("SettingList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [JsonProperty(PropertyName = "settingList")]
        public SettingList List { get; set; }
    }
}
