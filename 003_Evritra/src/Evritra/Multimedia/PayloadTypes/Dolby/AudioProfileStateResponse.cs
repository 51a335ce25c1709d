/*
 * JSON response that holds its setting lists under the name settingList. The constructor starts
 * the list empty, so a fresh response serializes as an empty array.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Evritra.Multimedia.PayloadTypes.Dolby
{
	public class AudioProfileStateResponse
	{
        private List<SettingList> itemsField;

        public AudioProfileStateResponse()
        {
            itemsField = new List<SettingList>();
        }

        [JsonProperty("settingList")]
		public List<SettingList> SettingList
        {
            get { return this.itemsField; }
            set { this.itemsField = value; }
        }
	}
}
