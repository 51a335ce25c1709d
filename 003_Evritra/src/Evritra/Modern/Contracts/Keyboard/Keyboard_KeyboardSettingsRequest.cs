/*
 * Keyboard settings request: reservedInformation plus settingList, which here is a list of
 * SettingList objects, each with its own setting array, while the response carries a single
 * SettingList.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Evritra.Modern.Contracts.Keyboard
{
    internal class KeyboardXMLConstant
    {
        public const string tagSettingList = "SettingList";
        public const string tagSetting = "Setting";
    }

    public class KeyboardSettingsRequest
    {
        private List<SettingList> itemsField;

        /// <summary>
        /// Starts with an empty list so callers can add to SettingList at once; the setter still
        /// accepts null.
        /// </summary>
        public KeyboardSettingsRequest()
        {
            itemsField = new List<SettingList>();
        }
        [JsonProperty("reservedInformation")]
        public ReservedInformation reservedInformation { get; set; }

        [JsonProperty("settingList")]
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
