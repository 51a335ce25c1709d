using Newtonsoft.Json;

namespace Evritra.LdeApi.JsonObjects
{
    /// <summary>
    /// Represents the device probe.
    /// </summary>
    [JsonObject]
    internal class ProbeDevice
    {
        /// <summary>
        /// Represents the required information of a device module.
        /// </summary>
        [JsonProperty("module")]
        public ProbeDeviceModule Module { get; set; }
        /// <summary>
        /// Represents the probe device result.
        /// </summary>
        [JsonProperty("result")]
        public bool Result { get; set; }
    }
}
