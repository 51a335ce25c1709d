/*
 * Defines payloads for entertainment audio settings: a featureStatus list of name/switch entries,
 * request and response wrappers around SettingList groups, a flat capability list, and a support
 * reply that answers two yes/no questions. Key/value entries come from Setting and SettingList in
 * the parent namespace. The request and response types have the same shape and differ only by
 * type. Each constructor creates its list empty, so new objects serialize with empty arrays.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MultimediaAddin.PayloadTypes.Dolby
{
    /// <summary>
    /// Class for Dolby featureStatus
    /// </summary>
    public class EntertainmentSetting
    {
        /// <summary>
        /// Set Dolby feature status
        /// </summary>

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        ///  Set Dolby Feature switch
        /// </summary>
        [JsonProperty("switch")]
        public string Switch { get; set; }
    }

    /// <summary>
    ///  Class for Dolby setting list
    /// </summary>
    public class EntertainmentSettingList : Serialization<EntertainmentSettingList>
    {
        /// <summary>
        /// Serialized under featureStatus, which is the same JSON key and the same name/switch
        /// entry shape that ScenarioProfile uses in the app scenario contracts.
        /// </summary>
        private List<EntertainmentSetting> settingField;

        /// <summary>
        /// initialise the list
        /// </summary>
        public EntertainmentSettingList()
        {
            this.settingField = new List<EntertainmentSetting>();
        }

        /// <summary>
        /// Set featurestatus list for Dolby
        /// </summary>
        [JsonProperty("featureStatus")]
        public List<EntertainmentSetting> Setting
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
    /// Request class for Dolby entertainment
    /// </summary>
    public class DolbySettingsRequest : Serialization<DolbySettingsRequest>
    {
        private List<SettingList> itemsField;
 
        public DolbySettingsRequest()
        {
            // DolbySettingsResponse repeats this layout exactly, so a rename of a JSON or XML name
            // here needs the same rename there to keep request and response aligned.
            this.itemsField = new List<SettingList>();
        }
 
        [JsonProperty("settingList")]
        [System.Xml.Serialization.XmlElement("SettingList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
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

    /// <summary>
    /// Response class for Dolby
    /// </summary>
    public class DolbySettingsResponse : Serialization<DolbySettingsResponse>
    {
        private List<SettingList> itemsField;
 
        public DolbySettingsResponse()
        {
            this.itemsField = new List<SettingList>();
        }
 
        [JsonProperty("settingList")]
        [System.Xml.Serialization.XmlElement("SettingList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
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

    /// <summary>
    ///  Class for Dolby capability metrics
    /// </summary>
    public class DolbyCapabilityMetrics : Serialization<DolbyCapabilityMetrics>
    {

        /// <summary>
        /// Holds Setting entries directly rather than wrapped in SettingList groups, and is
        /// serialized under CapabilityList with a capital C, unlike the camel-case keys elsewhere
        /// in this file.
        /// </summary>
        List<Setting> capabilityList;
        public DolbyCapabilityMetrics()
        {
            capabilityList = new List<Setting>();
        }

        /// <summary>
        /// Setting
        /// </summary>
        [JsonProperty("CapabilityList")]
        public List<Setting> CapabilityList
        {
            get { return capabilityList; }
            set { capabilityList = value; }
        }
    }

    [JsonObject]
    public class ResponseSupportPayload : Serialization<ResponseSupportPayload>
    {
        public ResponseSupportPayload()
        {
            // Starts empty, so Support and Status return false on a new instance instead of
            // failing.
            SettingList = new List<Setting>();
        }

        /// <summary>
        /// Setting List of the Dolby Support response
        /// </summary>
        [JsonProperty("settingList")]
        public List<Setting> SettingList { get; set; }

        /// <summary>
        /// Get a support data.
        /// </summary>
        /// <returns>bool</returns>
        public bool Support()
        {
            // SettingList must be non-null here, because Find is called on it directly. The ==
            // operator compares strings ordinally and is case-sensitive, so only the exact texts
            // Supported and 1 count: an entry with key Supported and value 1 gives true, while
            // value true or key supported gives false.
            bool support = false;
            var temp = SettingList.Find(setting => setting.Key == "Supported" && setting.Value == "1");
            if (temp != null)
            {
                support = true;
            }
            return support;
        }

        /// <summary>
        /// Get a status data.
        /// </summary>
        /// <returns>bool</returns>
        public bool Status()
        {
            // Works like Support, but with key Status: the result is true only when some entry has
            // key Status and value exactly 1. Find stops at the first match, so duplicate entries
            // do not change the result.
            bool status = false;
            var temp = SettingList.Find(setting => setting.Key == "Status" && setting.Value == "1");
            if (temp != null)
            {
                status = true;
            }
            return status;
        }
    }
}
