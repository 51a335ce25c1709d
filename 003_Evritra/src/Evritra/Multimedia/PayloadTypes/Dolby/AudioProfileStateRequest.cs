/*
 * Request payload for audio-profile state. It holds a list of SettingList groups of key/value
 * settings, named settingList in JSON and SettingList in XML. The constructor starts the list
 * empty, not null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;


namespace Evritra.Multimedia.PayloadTypes.Dolby
{
    public class AudioProfileStateRequest
    {
        private List<SettingList> itemsField;

        public AudioProfileStateRequest()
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
