/*
 * Declares three microphone payloads with the same shape: a settings request, a settings response
 * and a mute response. Each wraps a list of SettingList groups of key/value settings under the
 * same JSON and XML names. A separate class holds one settings response in its updateData
 * property. Each constructor starts its list empty, so serializing a new object yields an empty
 * list rather than null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;


namespace Evritra.Multimedia.PayloadTypes.Microphone
{
    /// <summary>
    /// updateData has no serializer attributes and is not initialised, so it stays null until
    /// assigned.
    /// </summary>
    public class MicrophoneUpdateEventArgs
    {
        public MicrophoneSettingsResponse updateData { get; set; }
    }

    public class MicrophoneSettingsRequest
    {

        private List<SettingList> itemsField;

        public MicrophoneSettingsRequest()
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

    public class MicrophoneSettingsResponse
    {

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
    /// This class has the same shape and names as MicrophoneSettingsResponse, so a payload
    /// serialized from one can be read as the other.
    /// </summary>
    public class MicMuteSettingResponse
    {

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
