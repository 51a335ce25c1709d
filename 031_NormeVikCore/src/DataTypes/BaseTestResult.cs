/*
 * Base JSON shape for a single test's outcome: id, completion percentage, elapsed time, result,
 * description and module name. TestResult and ScanLogTestResult add their message lists.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    [JsonObject]
    public class BaseTestResult : Serialization<BaseTestResult>
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("percentageComplete")]
        public int PercentageComplete { get; set; }

        /// <summary>
        /// The JSON key is matched exactly as written, so changing its spelling changes the wire
        /// format.
        /// </summary>
        [JsonProperty("ellappsedMilliseconds")]
        public long EllappsedMilliseconds { get; set; }

        [JsonProperty("result")]
        public TestResultType Result { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("moduleName")]
        public string ModuleName { get; set; }
    }
}
