using System;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// Represents the contents of the request find a task
    /// </summary>
    [JsonObject]
    public class GetScheduleScanResponse : Serialization<GetScheduleScanResponse>
    {
        /// <summary>
        /// Null when no next run is known.
        /// </summary>
        [JsonProperty("nextRunTime")]
        public DateTime? NextRunTime { get; set; }

        [JsonProperty("information")]
        public ScheduleScanInformation Information { get; set; }
    }
}
