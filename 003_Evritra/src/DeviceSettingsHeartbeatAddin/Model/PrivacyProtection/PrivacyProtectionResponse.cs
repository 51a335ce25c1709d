// UTF8
using Newtonsoft.Json;
using Evritra.VantageService.Utilities.SerializeUtil;
using System.Collections.Generic;

namespace DeviceSettingsHeartbeatAddin.Model.PrivacyProtection
{
   /// <summary>
   /// The PrivacyProtection Settings response.
   /// </summary>
   [JsonObject]
   public class PrivacyProtectionResponse : Serialization<PrivacyProtectionResponse>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PrivacyProtectionResponse"/> class.
        /// </summary>
        public PrivacyProtectionResponse()
        {
            // Here Setting means the PrivacyProtection Setting, whose Value is an int, not the
            // SEMetrics string one.
            this.SettingList = new List<Setting>();
        }

        /// <summary>
        /// Gets or sets the settings list.
        /// </summary>
        [JsonProperty("settingList")]
        public List<Setting> SettingList { get; set; }
    }
}
