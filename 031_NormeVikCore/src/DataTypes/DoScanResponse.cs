using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// Class that represents the structure of the DoScanResponse
    /// </summary>
    [JsonObject]
    public class DoScanResponse : Serialization<DoScanResponse>
    {
        /// <summary>
        /// The final resulting code of the operation
        /// </summary>
        [JsonProperty(PropertyName = "finalResultCode")]
        public string FinalResultCode { get; set; }

        /// <summary>
        /// Date when the scan began
        /// </summary>
        [JsonProperty(PropertyName = "startDate")]
        public string StartDate { get; set; }

        /// <summary>
        /// Description of the result of the test
        /// </summary>
        [JsonProperty(PropertyName = "resultDescription")]
        public string ResultDescription { get; set; }

        /// <summary>
        /// Integer percentage of the completion of the operation
        /// </summary>
        [JsonProperty(PropertyName = "percentageComplete")]
        public int PercentageComplete { get; set; }

        /// <summary>
        /// List of responses for every category tested.
        /// </summary>
        [JsonProperty(PropertyName = "responses")]
        public List<ScanResponse> Responses { get; set; } = new List<ScanResponse>();

        /// <summary>
        /// Flag indicating that the addin needs to return a fake result since UAC was denied by the user
        /// </summary>
        [JsonIgnore]
        public bool FakeResultSinceUacWasDenied { get; set; } = false;

        /// <summary>
        /// Flag indicating that the cli has already been started
        /// </summary>
        [JsonIgnore]
        public bool TestExecutionStarted { get; set; } = false;
    }
}
