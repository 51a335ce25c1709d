/*
 * Describes the smart-gesture settings reply: a "settingList" of integer settings, each named by a
 * string Key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Evritra.VantageService.Utilities.SerializeUtil;

namespace HeartbeatMetrics.Model.SmartGesture
{
    public class Setting
    {
        [JsonProperty("Key")]
        public string Key { get; set; }
        [JsonProperty("Value")]
        public int Value { get; set; }

        public Setting() { }
    }

    [JsonObject]
    public class SGSettingsResponse : Serialization<SGSettingsResponse>
    {
        [JsonProperty("settingList")]
        public List<Setting> SettingList { get; set; }

        public SGSettingsResponse()
        {
            // Starts empty, so a fresh response has a list to fill rather than null.
            this.SettingList = new List<Setting>();
        }
    }
}
