/*
 * Base JSON shape for scan progress, holding the completion percentage and the current loop.
 * ScanResponse and ScanLogResponse add their group results.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    [JsonObject]
    public class BaseScanResponse : Serialization<BaseScanResponse>
    {
        [JsonProperty("percentageComplete")]
        public int PercentageComplete { get; set; }

        [JsonProperty("currentLoop")]
        public int CurrentLoop { get; set; }
    }
}
