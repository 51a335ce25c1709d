/*
 * Holds generic key/value settings grouped in lists, the element type of the settingList payloads.
 * Only JSON names are given, so XmlSerializer falls back to names taken from the property and type
 * names. The constructor starts each group empty, and Key and Value stay null until set.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evritra.Multimedia.PayloadTypes
{
    public class SettingList
    {
        private List<Setting> settingField;

        public SettingList()
        {
            this.settingField = new List<Setting>();
        }

        [JsonProperty("setting")]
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
