/*
 * Models a settings list reply whose entries carry a string key, value and source. The constructor
 * starts with an empty list so callers can add entries without null checks.
 */
using Newtonsoft.Json;
using Evritra.VantageService.Utilities.SerializeUtil;
using System.Collections.Generic;

namespace DeviceSettingsHeartbeatAddin.Model.SEMetrics
{
    /// <summary>
    /// Unlike the PrivacyProtection Setting, this type keeps Value as a string and adds Source.
    /// </summary>
    public class Setting
    {
        [JsonProperty("Key")]
        public string Key { get; set; }

        [JsonProperty("Value")]
        public string Value { get; set; }

        [JsonProperty("Source")]
        public string Source { get; set; }
    }

    [JsonObject]
    public class SEMetricsResponse : Serialization<SEMetricsResponse>
    {
        public SEMetricsResponse()
        {
            this.SettingList = new List<Setting>();
        }

        [JsonProperty("settingList")]
        public List<Setting> SettingList { get; set; }
    }
}
