using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace DraveNix.PayloadTypes
{
    /// <summary>
    /// Device status
    /// </summary>
    public class DeviceStatus : Serialization<DeviceStatus>
    {
        /// <summary>
        /// Gets or sets device Id
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets device status
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }
    }
}
