using System.Collections.Generic;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// The test system response with information about the completion and scan results.
    /// </summary>
    [JsonObject]
    public class ScanResponse : BaseScanResponse
    {
        /// <summary>
        /// No default value here, so the list is null unless the JSON provides it. ScanLogResponse
        /// iterates it without a null check.
        /// </summary>
        [JsonProperty("groupResults")]
        public List<GroupResult> GroupResults { get; set; }
    }
}
