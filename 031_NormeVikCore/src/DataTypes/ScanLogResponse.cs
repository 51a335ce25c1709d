/*
 * Scan-log copy of a ScanResponse. It converts each GroupResult into a ScanLogGroupResult and
 * keeps the loop and progress values.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    [JsonObject]
    public sealed class ScanLogResponse : BaseScanResponse
    {
        [JsonProperty("groupResults")]
        public List<ScanLogGroupResult> GroupResults { get; set; } = new List<ScanLogGroupResult>();

        public ScanLogResponse()
        {
        }

        public ScanLogResponse(ScanResponse response)
        {
            CurrentLoop = response.CurrentLoop;
            PercentageComplete = response.PercentageComplete;
            GroupResults = new List<ScanLogGroupResult>();
            // The source GroupResults must be non-null. ScanResponse does not initialize that
            // list, and iterating a null list throws.
            foreach (var groupResult in response.GroupResults)
            {
                GroupResults.Add(new ScanLogGroupResult(groupResult));
            }
        }
    }
}
