/*
 * Defines the key/value setting groups used by the microphone and entertainment payloads: a
 * SettingList holds a list of Setting entries, each a key and a string value. In JSON a group is a
 * setting array of key/value objects. In XML each entry is a Setting element with a lowercase key
 * attribute and the value as its text.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MultimediaAddin.PayloadTypes
{
    /// <summary>
    ///  Request/response class for Microphone and Speaker
    /// </summary>
    public class SettingList
    {
        private System.Collections.Generic.List<Setting> settingField;

        public SettingList()
        {
            // Starts empty so entries can be added at once; deserializing adds to this list unless
            // the payload gives null.
            this.settingField = new System.Collections.Generic.List<Setting>();
        }

        [Newtonsoft.Json.JsonPropertyAttribute("setting")]
        [XmlElement("Setting", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
        public System.Collections.Generic.List<Setting> Setting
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

    /// <summary>
    /// Request/response class for Microphone and Speaker
    /// </summary>
    public class Setting
    {
        private string keyField;

        private string valueField;

        [Newtonsoft.Json.JsonPropertyAttribute("key")]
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

        [Newtonsoft.Json.JsonPropertyAttribute("value")]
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
    }
}
