using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MultimediaAddin.PayloadTypes.Microphone
{
    /// <summary>
    /// on Update Event class for Microphone
    /// </summary>
    public class MicrophoneUpdateEventArgs : Serialization<MicrophoneUpdateEventArgs>
    {
        /// <summary>
        /// Updated changed value
        /// </summary>
        public MicrophoneSettingsResponse updateData { get; set; }
    }

    /// <summary>
    /// Request class for Microphone Beam Forming, Farfield pickup, Noise suppression, Voice effect, Disable microphone effect and mic voice volumes
    /// </summary>
    public class MicrophoneSettingsRequest : Serialization<MicrophoneSettingsRequest>
    {
        /// <summary>
        /// Each SettingList becomes a repeated element with no wrapper, e.g.
        /// &lt;SettingList&gt;&lt;Setting key="k"&gt;v&lt;/Setting&gt;&lt;/SettingList&gt; directly
        /// under the root. The constructor starts the list empty, not null.
        /// </summary>
        private List<SettingList> itemsField;
 
        public MicrophoneSettingsRequest()
        {
            this.itemsField = new List<SettingList>();
        }
 
        /// <summary>
        /// XML matching is case-sensitive, so the capital S in "SettingList" matters there.
        /// </summary>
        [JsonProperty("settingList")]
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
    }

    /// <summary>
    /// Response class for Microphone Beam Forming, Farfield pickup, Noise suppression, Voice effect, Disable microphone effect and mic voice volumes
    /// </summary>
    public class MicrophoneSettingsResponse : Serialization<MicrophoneSettingsResponse>
    {
        /// <summary>
        /// Same shape as MicrophoneSettingsRequest; only the type, and so the default XML root
        /// name, differs.
        /// </summary>
        private List<SettingList> itemsField;
 
        public MicrophoneSettingsResponse()
        {
            this.itemsField = new List<SettingList>();
        }
 
        [JsonProperty("settingList")]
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
    }

    /// <summary>
    /// Response class for Microphone Mic Mute
    /// </summary>
    public class MicMuteSettingResponse : Serialization<MicMuteSettingResponse>
    {
        /// <summary>
        /// Mute reuses the SettingList shape; nothing here limits it to mute keys.
        /// </summary>
        private List<SettingList> itemsField;
 
        public MicMuteSettingResponse()
        {
            this.itemsField = new List<SettingList>();
        }
 
        [JsonProperty("settingList")]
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
    }
}
