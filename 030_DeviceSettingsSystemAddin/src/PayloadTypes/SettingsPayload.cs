using System.Collections.Generic;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace DeviceSettingsSystemAddin.PayloadTypes
{
    /// <summary>
    /// One key/value item of a settings payload, as 003 and 044 read it ("key", "value").
    /// </summary>
    public class Setting
    {
        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }

    /// <summary>
    /// Reply payload {settingList:[{key,value}]}.
    /// </summary>
    public class SettingsResponse : Serialization<SettingsResponse>
    {
        [JsonProperty("settingList")]
        public List<Setting> SettingList { get; set; } = new List<Setting>();
    }

    /// <summary>
    /// Request payload {settingList:[{key,value}]}.
    /// </summary>
    public class SettingsRequest : Serialization<SettingsRequest>
    {
        [JsonProperty("settingList")]
        public List<Setting> SettingList { get; set; }
    }

    /// <summary>
    /// Set-FnCtrlSwap payload: 1 enables the swap, 0 disables it.
    /// </summary>
    public class FnCtrlRequest : Serialization<FnCtrlRequest>
    {
        [JsonProperty("status")]
        public int Status { get; set; }
    }

    /// <summary>
    /// Get/Set-FnCtrlSwap reply, as 003 reads it ("support", "status").
    /// </summary>
    public class FnCtrlResponse : Serialization<FnCtrlResponse>
    {
        [JsonProperty("support")]
        public bool Support { get; set; }

        [JsonProperty("status")]
        public int Status { get; set; }
    }
}
