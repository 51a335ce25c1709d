using Newtonsoft.Json;
using System.Collections.Generic;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// Not derived from Serialization, unlike most contracts here. The lowercase member names are
    /// the JSON keys through the attributes, so renaming the properties leaves the wire format as
    /// it is.
    /// </summary>
    [JsonObject]
    public class PreviousResults
    {
        /// <summary>
        /// Flag indicating if the PreviousResults structure has a valid ScanSumary, used by libCommon
        /// </summary>
        [JsonProperty(PropertyName = "hasPreviousResults")]
        public bool hasPreviousResults { get; set; }
        /// <summary>
        /// The ScanSummary from previous scan
        /// </summary>
        [JsonProperty(PropertyName = "scanSummary")]
        public ScanSummary scanSummary { get; set; }

        /// <summary>
        /// List of modules results for previews scan
        /// </summary>
        [JsonProperty(PropertyName = "modulesResults")]
        public List<StorableCategory> modulesResults { get; set; }  = new List<StorableCategory>();
    }
}
