using System.Collections.Generic;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace DeviceSettingsSystemAddin.PayloadTypes.DolbyAudio
{
    /// <summary>
    /// Set-ForteMic payload as 044 sends it: {settingList:[{setting:[{key: capture endpoint id, value: "propertyKey|value"}]}]}.
    /// </summary>
    public class DolbySettingsRequest : Serialization<DolbySettingsRequest>
    {
        [JsonProperty("settingList")]
        public List<SettingList> SettingList { get; set; } = new List<SettingList>();
    }

    public class SettingList
    {
        [JsonProperty("setting")]
        public List<Setting> Setting { get; set; } = new List<Setting>();
    }
}
