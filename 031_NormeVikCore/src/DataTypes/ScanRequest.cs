using System.Collections.Generic;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// Facade for serializable test request request type.
    /// </summary>
    [JsonObject]
    public sealed class ScanRequest : Serialization<ScanRequest>
    {
        /// <summary>
        /// Gets or sets the locale.
        /// </summary>
        [JsonProperty("lang")]
        public string Lang { get; set; }

        /// <summary>
        /// Gets or sets the loop count.
        /// </summary>
        [JsonProperty("loopCount")]
        public int LoopCount { get; set; }

        /// <summary>
        /// Gets or sets the loop repetition interval, in minutes.
        /// </summary>
        [JsonProperty("loopRepeatMinutes")]
        public int LoopRepeatMinutes { get; set; }

        /// <summary>
        /// Gets or sets the test group.
        /// </summary>
        [JsonProperty("testGroup")]
        public TestType TestGroup { get; set; }

        /// <summary>
        /// Gets or sets the module to start
        /// The other modules will be ignored.
        /// </summary>
        [JsonProperty("ModuleId")]
        public string ModuleId { get; set; }

        /// <summary>
        /// Gets or sets the list of test requests.
        /// </summary>
        [JsonProperty("TestRequestList")]
        public List<TestRequest> Tests { get; set; } = new List<TestRequest>();

        /// <summary>
        /// Gets or sets the list of metadata pairs from adapters.
        /// </summary>
        [JsonProperty("MetaData")]
        public List<Data> MetaData { get; set; } = new List<Data>();
    }
}
