using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace DraveNix.PayloadTypes
{
    /// <summary>
    /// Smart Lock dialog status, send to notification client
    /// </summary>
    public class SmartLockDialogStatus : Serialization<SmartLockDialogStatus>
    {
        /// <summary>
        /// Gets or sets status value of SmartLock
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }
    }
}
