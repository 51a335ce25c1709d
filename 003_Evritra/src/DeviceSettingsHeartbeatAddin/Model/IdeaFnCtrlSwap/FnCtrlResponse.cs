using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace DeviceSettingsHeartbeatAddin.Model.IdeaFnCtrlSwap
{
    [JsonObject]
    public class FnCtrlResponse: Serialization<FnCtrlResponse>
    {
        /// <summary>
        /// Defaults report the setting as not supported and disabled when the JSON leaves these
        /// fields out.
        /// </summary>
        public FnCtrlResponse()
        {
            this.Support = false;
            this.Status = 0;
        }

        /// <summary>
        /// Gets or sets TRUE if Fn+Ctrl setting is support,FALSE if it is not support.
        /// </summary>
        [JsonProperty("support")]
        public bool Support { get; set; }

        /// <summary>
        /// Gets or sets the status of the Fn+Ctrl setting .
        /// 1 means enable,0 disable.
        /// </summary>
        [JsonProperty("status")]
        public int Status { get; set; }
    }
}
