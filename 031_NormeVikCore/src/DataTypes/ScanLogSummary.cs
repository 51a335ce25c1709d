/*
 * Scan-log summary that adds a header, created non-null, to the base summary fields.
 */
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    [JsonObject]
    public class ScanLogSummary : BaseScanSummary
    {
        [JsonProperty("summaryHeader")]
        public ScanLogSummaryHeader SummaryHeader { get; set; } = new ScanLogSummaryHeader();
    }
}
