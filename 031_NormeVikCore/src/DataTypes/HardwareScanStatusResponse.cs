using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// The hardware scan status.
    /// </summary>
    [JsonObject]
    public sealed class HardwareScanStatusResponse
    {
        /// <summary>
        /// True while a hardware scan is running.
        /// </summary>
        [JsonProperty("isScanInProgress")]
        public bool IsScanInProgress { get; set; }
    }
}
