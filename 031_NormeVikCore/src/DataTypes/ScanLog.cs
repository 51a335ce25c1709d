/*
 * Top-level scan log document that pairs one summary with a list of stored per-module results.
 * Both start non-null, so callers can add to them directly.
 */
using System.Collections.Generic;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    [JsonObject]
    public class ScanLog : Serialization<ScanLog>
    {
        [JsonProperty("scanSummary")]
        public ScanLogSummary scanSummary { get; set; } = new ScanLogSummary();

        [JsonProperty("modulesResults")]
        public List<ScanLogStorableCategory> modulesResults { get; set; } = new List<ScanLogStorableCategory>();
    }
}
