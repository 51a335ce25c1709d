/*
 * Defines the request body for setting APS values: a root that holds a list of SettingList groups,
 * each holding key/value Setting entries. Attributes give both the XML and the JSON names.
 * Constructors start every list empty, so callers can Add without a null check unless a setter
 * later replaces a list with null.
 */
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.APS
{

    public class APSSettingsRequest
    {
        private List<SettingList> itemsField;

        public APSSettingsRequest()
        {
            this.itemsField = new List<SettingList>();
        }

        /// <summary>
        /// XmlElement without XmlArray writes each group as a repeated SettingList element directly
        /// under the root, with no wrapper element.
        /// </summary>
        [XmlElement("SettingList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [JsonProperty("SettingList")]
        public List<SettingList> SettingList
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }
    }

    public class SettingList
    {
        private List<Setting> settingField;

        public SettingList()
        {
            this.settingField = new List<Setting>();
        }

        /// <summary>
        /// IsNullable makes a null entry serialize as an xsi:nil Setting element instead of being
        /// dropped.
        /// </summary>
        [XmlElement("Setting", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
        [JsonProperty("Setting")]
        public List<Setting> Setting
        {
            get
            {
                return this.settingField;
            }
            set
            {
                this.settingField = value;
            }
        }
    }

    public class Setting
    {
        private string keyField;
        private string valueField;

        /// <summary>
        /// The key is an attribute and the value is the element text, for example &lt;Setting
        /// key="IsAPSEnabled"&gt;True&lt;/Setting&gt;. In JSON this becomes
        /// {"key":"IsAPSEnabled","value":"True"}.
        /// </summary>
        [XmlAttribute("key")]
        [JsonProperty("key")]
        public string Key
        {
            get
            {
                return this.keyField;
            }
            set
            {
                this.keyField = value;
            }
        }

        [XmlText]
        [JsonProperty("value")]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }
}
