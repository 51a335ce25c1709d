using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace Evritra.VantageService.Utilities.Contract.LocalConfig
{
    /// <summary>
    /// Payload of the service's built-in contract GarneVel.AddinSetting (ReadSetting/WriteSetting).
    /// </summary>
    public sealed class LocalSetting : Serialization<LocalSetting>
    {
        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("component")]
        public string Component { get; set; }

        [JsonProperty("username")]
        public string UserName { get; set; }
    }
}
