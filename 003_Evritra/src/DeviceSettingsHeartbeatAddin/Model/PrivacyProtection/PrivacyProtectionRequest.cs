// UTF8
using Newtonsoft.Json;
using Evritra.VantageService.Utilities.SerializeUtil;
using System.Collections.Generic;

namespace DeviceSettingsHeartbeatAddin.Model.PrivacyProtection
{
    /// <summary>
    /// The Privacy Protection Setting key-value pair
    /// </summary>
    public class Setting
{
        /// <summary>
        /// Gets or sets the Key
        /// </summary>
        [JsonProperty("Key")]
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the Value.
        /// </summary>
        [JsonProperty("Value")]
        public int Value { get; set; }
    }

/// <summary>
/// The Set PrivacyProtection Setting Request.
/// </summary>
public class PrivacyProtectionRequest : Serialization<PrivacyProtectionRequest>
{
        /// <summary>
        /// Initializes a new instance of the <see cref="PrivacyProtectionRequest"/> class.
        /// </summary>
        public PrivacyProtectionRequest()
        {
            // Starts empty so the request serializes as an empty list rather than null.
            this.SettingList = new List<Setting>();
        }

        /// <summary>
        /// Gets or sets the settings list.
        /// </summary>
        [JsonProperty("settingList")]
        public List<Setting> SettingList { get; set; }
    }
}
