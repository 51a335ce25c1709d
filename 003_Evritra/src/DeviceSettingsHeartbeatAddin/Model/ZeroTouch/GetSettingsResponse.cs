namespace DeviceSettingsHeartbeatAddin.Model.ZeroTouch
{
    using System.Collections.Generic;

    using Evritra.VantageService.Utilities.SerializeUtil;

    using Newtonsoft.Json;

    /// <summary>
    /// The get settings response.
    /// </summary>
    [JsonObject]
    public class GetSettingsResponse : Serialization<GetSettingsResponse>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetSettingsResponse"/> class.
        /// </summary>
        public GetSettingsResponse()
        {
            // Starts empty so callers can read or add entries without a null check when the JSON
            // omits settingList.
            this.SettingList = new Dictionary<string, string>();
        }

        /// <summary>
        /// Gets or sets the setting list.
        /// </summary>
        [JsonProperty("settingList")]
        public Dictionary<string, string> SettingList { get; set; }
    }
}
