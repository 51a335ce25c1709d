using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace DeviceSettingsHeartbeatAddin.Model.PrecisionTouchPad
{ 
    /// <summary>
    /// Represents the PrecisionTouchPad response data structure.
    /// </summary>
    public class TouchPadResponse : Serialization<TouchPadResponse>
    {
        /// <summary>
        /// Defaults report the touchpad as not supported and disabled until filled in.
        /// </summary>
        public TouchPadResponse()
        {
            this.Support = false;
            this.Status = 0;
        }

        /// <summary>
        /// Gets or sets TRUE if TouchPad is support,FALSE if it is not support.
        /// </summary>
        [JsonProperty("support")]
        public bool Support { get; set; }

        /// <summary>
        /// Gets or sets the status of touchpad.
        /// 1 means enable,0 disable.
        /// </summary>
        [JsonProperty("status")]
        public int Status { get; set; }
    }
}
