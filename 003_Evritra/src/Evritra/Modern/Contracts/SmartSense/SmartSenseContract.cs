/*
 * Shapes SmartSense settings payloads as lists of key/value Setting entries for both JSON and XML.
 * A request nests Setting entries inside repeated SettingList elements. A response wraps a flat
 * list of its own nested Setting type in one SettingList element. Constructors create empty lists,
 * so a new object exposes no null collection until a caller assigns one.
 */
namespace Evritra.Modern.Contracts.SmartSense
{
    using System.Collections.Generic;
    using System.Xml.Serialization;


    public class SmartSenseSettingsRequest
    {
        private List<SettingList> itemsField;

        public SmartSenseSettingsRequest()
        {
            this.itemsField = new List<SettingList>();
        }

        #region xml
        /// <summary>
        /// XmlElement on a list writes each SettingList directly under the request with no wrapper
        /// element, so two lists appear as two sibling SettingList elements.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("SettingList")]
        [XmlElement("SettingList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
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
        #endregion
    }

    public class SettingList
    {
        private List<Setting> settingField;

        public SettingList()
        {
            this.settingField = new List<Setting>();
        }

        #region xml
        /// <summary>
        /// IsNullable lets a null Setting entry be written with xsi:nil instead of being skipped.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Setting")]
        [XmlElement("Setting", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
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
        #endregion
    }

    /// <summary>
    /// Request-side entry with the key as an XML attribute and the value as element text; both
    /// start null, unlike the response's nested Setting.
    /// </summary>
    public class Setting
    {
        private string keyField;

        private string valueField;

        #region xml
        /// <remarks/>
        [Newtonsoft.Json.JsonProperty("key")]
        [XmlAttribute("key")]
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

        /// <remarks/>
        [Newtonsoft.Json.JsonProperty("value")]
        [XmlText]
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
        #endregion
    }

    public class SmartSenseSettingsResponse
    {
        #region xml
        [Newtonsoft.Json.JsonProperty("SettingList")]
        [XmlArray("SettingList")]
        [XmlArrayItem("Setting", typeof(Setting))]
        public List<Setting> SettingList { get; set; }
        #endregion

        public SmartSenseSettingsResponse()
        {
            SettingList = new List<Setting>();
        }

        /// <summary>
        /// This nested type shadows the outer Setting inside this class, so both the list and the
        /// XmlArrayItem typeof refer to this one.
        /// </summary>
        public class Setting
        {
            #region XML
            [Newtonsoft.Json.JsonProperty("key")]
            [XmlAttribute("key")]
            public string Key { get; set; }

            [Newtonsoft.Json.JsonProperty("value")]
            [XmlText]
            public string Value { get; set; }
            #endregion XML
            public Setting()
            {
                Key = string.Empty;
                // Defaults to an empty key and to "False" from bool.ToString.
                Value = false.ToString();
            }
        }
    }
}
