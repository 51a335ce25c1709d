/*
 * Request carrying one SettingList: XML reads and writes it through List, while JSON uses
 * JsonSettingListDoNotUse, in which List keeps the value as the first element.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.Keyboard
{
    /// <remarks/>
    [XmlType(AnonymousType = true), XmlRoot(Namespace = "", IsNullable = false)]
    public class KeyboardSettingsRequest : Serialization<KeyboardSettingsRequest>
    {
        [XmlElement("SettingList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [JsonIgnore]
        public SettingList List
        {
            get
            {
                // With an empty backing list the getter returns a new SettingList on each read
                // that is not stored, so items added to it are not kept.
                if (JsonSettingListDoNotUse.Count > 0)
                {
                    return JsonSettingListDoNotUse.First();
                }

                return new SettingList();
            }
            set
            {
                // Replaces the whole JSON list with a one-item list, dropping any extra entries
                // JSON supplied.
                JsonSettingListDoNotUse = new List<SettingList>() { value };
            }
        }

        [JsonProperty(PropertyName = "settingList")]
        [XmlIgnore]
        public List<SettingList> JsonSettingListDoNotUse { get; set; } = new List<SettingList>();
    }
}
